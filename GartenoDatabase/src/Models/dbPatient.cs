/*
 * Holds one row of the Patients table with name, birth date, sex and health insurance number.
 * Insert, Update and Delete build parameterised SQL, sending Sex as its enum number and the birth
 * date as text in DateTimePattern. There are two constructors: an empty one and one whose every
 * argument is optional.
 */
using Garteno.Database.Enums;
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace Garteno.Database.Models
{
    [Table(Name = "Patients")]
    public class dbPatient: DatabaseClass
    {
        [Column(Name = "Id", IsPrimaryKey = true)]
        public override Int64 Id { get; set; }

        [Column(Name = "Name")]
        public string Name { get; set; }

        [Column(Name = "Surname")]
        public string Surname { get; set; }

        /// <summary>
        /// Null parts become empty text: a null Name gives a leading space before the surname, and
        /// with both null the result is a single space.
        /// </summary>
        public string FullName => $"{Name} {Surname}";

        /// <summary>
        /// The column maps to this text; BirthDate parses it on each read and yields null when it
        /// is empty or not in the pattern.
        /// </summary>
        [Column(Name = "BirthDate")]
        string _birthDate { get; set; }
        public DateTime? BirthDate
        {
            get {
                return DateTime.TryParseExact(_birthDate, DateTimePattern, null, System.Globalization.DateTimeStyles.None, out var dt) ? dt : (DateTime?)null;
            }
            set { _birthDate = value?.ToString(DateTimePattern) ?? string.Empty; }
        }

        [Column(Name = "Sex")]
        public Sexes Sex { get; set; }

        [Column(Name = "HealthInsuranceNumber")]
        public string HealthInsuranceNumber { get; set; }

        public override (string, List<(string, string)>) Insert()
        {
            // Sex is sent as a number: None is "0", M is "1" and F is "2".
            string sqlString = "INSERT INTO [Patients] (Name, Surname, BirthDate, Sex, HealthInsuranceNumber) VALUES (@Name, @Surname, @BirthDate, @Sex, @HealthInsuranceNumber); SELECT last_insert_rowid();";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Name", Name),
                    ("@Surname", Surname),
                    ("@BirthDate", _birthDate),
                    ("@Sex", ((int)Sex).ToString()),
                    ("@HealthInsuranceNumber", HealthInsuranceNumber),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Update()
        {
            // All five columns are rewritten for the row whose key equals Id.
            string sqlString = "UPDATE [Patients] SET " +
                "Name=@Name, " +
                "Surname=@Surname, " +
                "BirthDate=@BirthDate, " +
                "Sex=@Sex, " +
                "HealthInsuranceNumber=@HealthInsuranceNumber " +
                "WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString()),
                    ("@Name", Name),
                    ("@Surname", Surname),
                    ("@BirthDate", _birthDate),
                    ("@Sex", ((int)Sex).ToString()),
                    ("@HealthInsuranceNumber", HealthInsuranceNumber),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Delete()
        {
            string sqlString = "DELETE FROM [Patients] WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString())
                };
            return (sqlString, parameters);
        }

        /// <summary>
        /// A plain new dbPatient() picks this constructor, since C# prefers the overload that needs
        /// no default arguments.
        /// </summary>
        public dbPatient()
        {
            Name = null;
            Surname = null;
            BirthDate = null;
            Sex = Sexes.None;
            HealthInsuranceNumber = null;
        }

        public dbPatient(string Name = null, string Surname = null, Sexes Sex = Sexes.None, DateTime? BirthDate = null, string HealthInsuranceNumber = null)
        {
            this.Name = Name;
            this.Surname = Surname;
            this.Sex = Sex;
            // Going through the BirthDate setter turns a null date into empty stored text. Neither
            // constructor sets Id, which stays 0.
            this.BirthDate = BirthDate;
            this.HealthInsuranceNumber = HealthInsuranceNumber;
        }
    }
}
