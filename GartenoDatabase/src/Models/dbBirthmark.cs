/*
 * Holds one row of the Birthmarks table: a point (xLocation, yLocation) on one side of a patient's
 * body and the time it was first recorded. Insert, Update and Delete each return SQL text with
 * named parameters, plus the values as strings, so no value is spliced into the SQL. The date
 * lives in a private text field mapped to the column, and the public DateTime? property converts
 * it on every read and write.
 */
using Garteno.Database.Enums;
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace Garteno.Database.Models
{
    [Table(Name = "Birthmarks")]
    public class dbBirthmark: DatabaseClass
    {
        [Column(Name = "Id", IsPrimaryKey = true)]
        public override Int64 Id { get; set; }

        [Column(Name = "PatientId")]
        public Int64 PatientId { get; set; }

        [Column(Name = "xLocation")]
        public Int64 xLocation { get; set; }

        [Column(Name = "yLocation")]
        public Int64 yLocation { get; set; }

        [Column(Name = "Position")]
        public ImagePositions Position { get; set; }

        /// <summary>
        /// The column maps to this text, not to the DateTime? below, so Insert and Update send
        /// exactly what was stored.
        /// </summary>
        [Column(Name = "FirstBirthmarkTime")]
        string _firstBirthmarkTime { get; set; }
        public DateTime? FirstBirthmarkTime
        {
            get {
                // Text that is empty or not in DateTimePattern reads as null instead of throwing.
                return DateTime.TryParseExact(_firstBirthmarkTime, DateTimePattern, null, System.Globalization.DateTimeStyles.None, out var dt) ? dt : (DateTime?)null;
            }
            // Null is stored as an empty string, which the getter reads back as null; fractions of
            // a second are dropped, since the pattern ends at seconds.
            set { _firstBirthmarkTime = value?.ToString(DateTimePattern) ?? string.Empty; }
        }

        public override (string, List<(string, string)>) Insert()
        {
            // The trailing SELECT last_insert_rowid() is SQLite's way to return the id the new row
            // got; Id itself is not sent.
            string sqlString = "INSERT INTO [Birthmarks] (PatientId, xLocation, yLocation, Position, FirstBirthmarkTime) VALUES (@PatientId, @xLocation, @yLocation, @Position, @FirstBirthmarkTime); SELECT last_insert_rowid();";
            // Position is sent as its enum number: Front gives "1" and Right gives "4".
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@PatientId", PatientId.ToString()),
                    ("@xLocation", xLocation.ToString()),
                    ("@yLocation", yLocation.ToString()),
                    ("@Position", ((int)Position).ToString()),
                    ("@FirstBirthmarkTime", _firstBirthmarkTime),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Update()
        {
            // Every column is rewritten, so an object that was only partly filled overwrites the
            // stored values with its defaults.
            string sqlString = "UPDATE [Birthmarks] SET " +
                "PatientId=@PatientId, " +
                "xLocation=@xLocation, " +
                "yLocation=@yLocation, " +
                "Position=@Position, " +
                "FirstBirthmarkTime=@FirstBirthmarkTime " +
                "WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString()),
                    ("@PatientId", PatientId.ToString()),
                    ("@xLocation", xLocation.ToString()),
                    ("@yLocation", yLocation.ToString()),
                    ("@Position", ((int)Position).ToString()),
                    ("@FirstBirthmarkTime", _firstBirthmarkTime),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Delete()
        {
            string sqlString = "DELETE FROM [Birthmarks] WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString())
                };
            return (sqlString, parameters);
        }

        public dbBirthmark()
        {
            // Setting FirstBirthmarkTime to null goes through the setter, so the stored text
            // starts as an empty string rather than null.
            PatientId = -1;
            Position = ImagePositions.None;
            FirstBirthmarkTime = null;
        }
    }
}
