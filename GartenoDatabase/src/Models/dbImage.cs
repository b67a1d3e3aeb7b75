/*
 * Holds one row of the Images table: a file name and the side of the body it shows, tied to one
 * examination through ExaminationId. Insert, Update and Delete hand back SQL with named parameters
 * and the values as strings.
 */
using Garteno.Database.Enums;
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace Garteno.Database.Models
{
    [Table(Name = "Images")]
    public class dbImage: DatabaseClass
    {
        [Column(Name = "Id", IsPrimaryKey = true)]
        public override Int64 Id { get; set; }

        [Column(Name = "ExaminationId")]
        public Int64 ExaminationId { get; set; }

        [Column(Name = "FileName")]
        public string FileName { get; set; }

        [Column(Name = "Position")]
        public ImagePositions Position { get; set; }

        public override (string, List<(string, string)>) Insert()
        {
            // Position goes in as its enum number, so None is "0" and Back is "2"; the trailing
            // SELECT returns the new row's id.
            string sqlString = "INSERT INTO [Images] (ExaminationId, FileName, Position) VALUES (@ExaminationId, @FileName, @Position); SELECT last_insert_rowid();";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@ExaminationId", ExaminationId.ToString()),
                    ("@FileName", FileName),
                    ("@Position", ((int)Position).ToString()),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Update()
        {
            string sqlString = "UPDATE [Images] SET " +
                "ExaminationId=@ExaminationId, " +
                "FileName=@FileName, " +
                "Position=@Position " +
                "WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString()),
                    ("@ExaminationId", ExaminationId.ToString()),
                    ("@FileName", FileName),
                    ("@Position", ((int)Position).ToString()),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Delete()
        {
            string sqlString = "DELETE FROM [Images] WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString())
                };
            return (sqlString, parameters);
        }

        public dbImage()
        {
            // ExaminationId starts at -1 and Position at None until the caller fills them.
            ExaminationId = -1;
            FileName = null;
            Position = ImagePositions.None;
        }
    }
}
