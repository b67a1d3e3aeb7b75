/*
 * Holds one row of the Users table: login name, password value and the person's name. It has no
 * constructor of its own, so every string starts as null and Id starts at 0 until set. Insert,
 * Update and Delete return parameterised SQL with the values as strings.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;

namespace Garteno.Database.Models
{
    [Table(Name = "Users")]
    public class dbUser: DatabaseClass
    {
        [Column(Name = "Id", IsPrimaryKey = true)]
        public override Int64 Id { get; set; }

        [Column(Name = "Username")]
        public string Username { get; set; }

        /// <summary>
        /// Stored as given: callers hand it the HashClass.HashModel hash.
        /// </summary>
        [Column(Name = "Password")]
        public string Password { get; set; }

        [Column(Name = "Name")]
        public string Name { get; set; }

        [Column(Name = "Surname")]
        public string Surname { get; set; }

        /// <summary>
        /// Null parts read as empty text, so a user with no name gives a single space.
        /// </summary>
        public string FullName => $"{Name} {Surname}";

        public override (string, List<(string, string)>) Insert()
        {
            // Every field is passed as is, nulls included; the closing SELECT returns the new
            // row's id.
            string sqlString = "INSERT INTO [Users] (Username, Password, Name, Surname) VALUES (@Username, @Password, @Name, @Surname); SELECT last_insert_rowid();";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Username", Username),
                    ("@Password", Password),
                    ("@Name", Name),
                    ("@Surname", Surname),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Update()
        {
            // Password is written back too, so the object must still hold the stored value, or the
            // stored one is replaced.
            string sqlString = "UPDATE [Users] SET " +
                "Username=@Username, " +
                "Password=@Password, " +
                "Name=@Name, " +
                "Surname=@Surname " +
                "WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString()),
                    ("@Username", Username),
                    ("@Password", Password),
                    ("@Name", Name),
                    ("@Surname", Surname),
                };
            return (sqlString, parameters);
        }

        public override (string, List<(string, string)>) Delete()
        {
            string sqlString = "DELETE FROM [Users] WHERE Id=@Id";
            List<(string, string)> parameters = new List<(string, string)>()
                {
                    ("@Id", Id.ToString())
                };
            return (sqlString, parameters);
        }
    }
}
