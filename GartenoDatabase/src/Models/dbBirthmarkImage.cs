/*
 * Maps a row of the BirthmarkImages table. The Table and Column attributes drive reads through
 * LINQ to SQL in DatabaseConnector.Query, while Insert, Update and Delete return handwritten SQL
 * plus text parameters that DatabaseConnector executes, so column names must match in both places.
 * The time is kept in the DateTime column as text and exposed as a nullable DateTime.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Garteno.Database.Models
{
    [Table(Name = "BirthmarkImages")]
    public class dbBirthmarkImage: DatabaseClass
    {
        [Column(Name = "Id", IsPrimaryKey = true)]
        public override Int64 Id { get; set; }
        
        [Column(Name = "BirthmarkId")]
        public Int64 BirthmarkId { get; set; }

        [Column(Name = "FileName")]
        public string FileName { get; set; }

        [Column(Name = "Comment")]
        public string Comment { get; set; }
        
        /// <summary>
        /// This property is private but still a mapped column, so Query fills it with the stored
        /// text that BirthmarkTime then parses.
        /// </summary>
        [Column(Name = "DateTime")]
        string _dateTime { get; set; }
        public DateTime? BirthmarkTime
        {
            get {
                // Text that is empty or does not exactly match DateTimePattern yields null instead
                // of throwing.
                return DateTime.TryParseExact(_dateTime, DateTimePattern, null, System.Globalization.DateTimeStyles.None, out var dt) ? dt : (DateTime?)null;
            }
            // Null is stored as an empty string, which reads back as null.
            set { _dateTime = value?.ToString(DateTimePattern) ?? string.Empty; }
        }

        public override (string, List<(string, string)>) Insert()
        {
            // The trailing SELECT returns the new row id, which DatabaseConnector.Insert stores in
            // Id; Id itself is not inserted.
            string sqlString = "INSERT INTO [BirthmarkImages] (BirthmarkId, FileName, Comment, DateTime) VALUES (@BirthmarkId, @FileName, @Comment, @DateTime); SELECT last_insert_rowid();";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@BirthmarkId", BirthmarkId.ToString()),
                    ("@FileName", FileName),
                    ("@Comment", Comment),
                    ("@DateTime", _dateTime),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Update()
        {
            string sqlString = "UPDATE [BirthmarkImages] SET " +
                "BirthmarkId=@BirthmarkId, " +
                "FileName=@FileName, " +
                "Comment=@Comment, " +
                "DateTime=@DateTime  " +
                "WHERE Id=@Id";
            // @Id only selects the row in the WHERE clause, and every other column is overwritten
            // with the object's current values.
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString()),
                    ("@BirthmarkId", BirthmarkId.ToString()),
                    ("@FileName", FileName),
                    ("@Comment", Comment),
                    ("@DateTime", _dateTime),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Delete()
        {
            string sqlString = $"DELETE FROM [BirthmarkImages] WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString())
                };
            return (sqlString, parameters);
        }

        public dbBirthmarkImage()
        {
            // The value -1 stays until a caller sets the id of an inserted birthmark, as
            // DatabaseInjector does.
            BirthmarkId = -1;
            FileName = null;
            Comment = null;
            BirthmarkTime = null;
        }

        /// <summary>
        /// A call with no arguments picks the parameterless constructor above, because C# prefers
        /// the overload that needs no default values.
        /// </summary>
        public dbBirthmarkImage(Int64 BirthmarkId = -1, string FileName = null, string Comment = null, DateTime? BirthmarkTime = null)
        {
            this.BirthmarkId = BirthmarkId;
            this.FileName = FileName;
            this.Comment = Comment;
            this.BirthmarkTime = BirthmarkTime;
        }
    }
}
