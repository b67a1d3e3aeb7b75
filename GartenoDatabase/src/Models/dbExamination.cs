/*
 * Holds one row of the Examinations table, linking a patient and a user to a time and a free-text
 * comment. Insert, Update and Delete return parameterised SQL, with every value turned into a
 * string. The time is kept as text in DateTimePattern behind a DateTime? property.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace Garteno.Database.Models
{
    [Table(Name = "Examinations")]
    public class dbExamination: DatabaseClass
    {
        [Column(Name = "Id", IsPrimaryKey = true)]
        public override Int64 Id { get; set; }

        [Column(Name = "PatientId")]
        public Int64 PatientId { get; set; }

        [Column(Name = "UserId")]
        public Int64 UserId { get; set; }

        /// <summary>
        /// Mapped to the column; ExaminationTime converts it on each access, so stored text that
        /// does not match the pattern reads as null.
        /// </summary>
        [Column(Name = "ExaminationTime")]
        string _examinationTime { get; set; }
        public DateTime? ExaminationTime
        {
            get {
                return DateTime.TryParseExact(_examinationTime, DateTimePattern, null, System.Globalization.DateTimeStyles.None, out var dt) ? dt : (DateTime?)null;
            }
            set { _examinationTime = value?.ToString(DateTimePattern) ?? string.Empty; }
        }

        [Column(Name = "Comment")]
        public string Comment { get; set; }

        public override (string, List<(string, string)>) Insert()
        {
            // Comment goes in as is and may be null; the final SELECT returns the new row's id.
            string sqlString = "INSERT INTO [Examinations] (PatientId, UserId, ExaminationTime, Comment) VALUES (@PatientId, @UserId, @ExaminationTime, @Comment); SELECT last_insert_rowid();";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@PatientId", PatientId.ToString()),
                    ("@UserId", UserId.ToString()),
                    ("@ExaminationTime", _examinationTime),
                    ("@Comment", Comment),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Update()
        {
            // The WHERE clause uses Id only, so Id must already hold the row's key; an object that
            // was never given one still has 0.
            string sqlString = "UPDATE [Examinations] SET " +
                "PatientId=@PatientId, " +
                "UserId=@UserId, " +
                "ExaminationTime=@ExaminationTime, " +
                "Comment=@Comment " +
                "WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString()),
                    ("@PatientId", PatientId.ToString()),
                    ("@UserId", UserId.ToString()),
                    ("@ExaminationTime", _examinationTime),
                    ("@Comment", Comment),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Delete()
        {
            string sqlString = "DELETE FROM [Examinations] WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString())
                };
            return (sqlString, parameters);
        }

        public dbExamination()
        {
            PatientId = -1;
            UserId = -1;
            // Setting null here stores an empty string, so a new object sends an empty
            // @ExaminationTime rather than null.
            ExaminationTime = null;
            Comment = null;
        }
    }
}
