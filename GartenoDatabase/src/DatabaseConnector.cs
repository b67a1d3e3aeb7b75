/*
 * Wraps a SQLite database file in the working directory with static helpers: creating and deleting
 * the file, building the schema from a SQL script, reading a whole table through LINQ to SQL, and
 * running insert, update and delete commands whose SQL and parameters come from each model's own
 * Insert, Update and Delete methods. Each call opens and disposes its own connection, so no
 * connection state is shared between calls. Setup runs CreateDatabase, then CreateDatabaseScheme,
 * before any model call. Insert writes the new row id back into the model, and later Update and
 * Delete calls on that object depend on it. LoginModel and CreateSuperUser compare stored
 * passwords with the output of HashClass.HashModel.
 */
using Garteno.Database.Enums;
using Garteno.Database.Models;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace Garteno.Database
{
    public class DatabaseConnector
    {
        /// <summary>
        /// Both constants name the same relative file, resolved against the process working
        /// directory, so a change to one must be matched in the other or connections and file
        /// handling will point at different files.
        /// </summary>
        private const string DatabaseFile = "garteno.db";
        private const string ConnectionString = @"Data Source=garteno.db;Version=3;";
        
        public static void CreateDatabase()
        {
            // The file is created only when it is absent, so repeated start-ups keep existing
            // data.
            if (!File.Exists(DatabaseFile))
            {
                SQLiteConnection.CreateFile(DatabaseFile);
            }
        }

        public static void DeleteDatabase()
        {
            if (File.Exists(DatabaseFile))
            {
                File.Delete(DatabaseFile);
            }
        }
        
        public static string GetConnectionString() => ConnectionString;

        public static void CreateDatabaseScheme()
        {
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                connection.Open();
                var command = new SQLiteCommand(connection);
                // The script path is relative to the working directory, and the whole script runs
                // as one command text, so it may contain several statements.
                var commandText = File.ReadAllText("Scripts/CreateScheme.sql");
                command.CommandText = commandText;
                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        public static void CreateSuperUser()
        {
            // Query returns the full table, so this filter, including the hash call, runs in
            // memory. The match needs both the username and the hashed password, so an insert
            // happens whenever no row holds that exact pair.
            var foundUsers = Query<dbUser>()
                .Where(x => x.Username == "Garteno" && x.Password == HashClass.HashModel("1234"));
            if (!foundUsers.Any())
            {
                Insert(new dbUser { Username = "Garteno", Password = HashClass.HashModel("1234"), Name = "Dermo", Surname = "Skop" });
            }
        }

        /// <summary>
        /// Console walkthrough of the data layer: prints each table, then inserts a patient,
        /// changes and updates it, deletes it, and prints the patient table after each step; it
        /// also inserts default-constructed rows of the other models to show how empty values are
        /// stored.
        /// </summary>
        public static void TestModels()
        {
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                foreach (dbPatient patient in Query<dbPatient>().Where(x => x.Name == "Adam"))
                {
                    Console.WriteLine("{0}, {1}, {2}", patient.FullName, patient.BirthDate, patient.Sex);
                }

                Console.WriteLine("====================================");
                foreach (dbUser user in Query<dbUser>())
                {
                    Console.WriteLine("{0}, {1}", user.Name, user.Surname);
                }
                Console.WriteLine("====================================");
                foreach (dbImage img in Query<dbImage>())
                {
                    Console.WriteLine("{0}, {1}", img.FileName, img.ExaminationId);
                }
                Console.WriteLine("====================================");
                foreach (dbExamination exam in Query<dbExamination>())
                {
                    Console.WriteLine("{0}, {1}", exam.Comment, exam.ExaminationTime);
                }
                Console.WriteLine("====================================");

                dbPatient patientOrig = new dbPatient()
                {
                    Name = "Ben",
                    Surname = "Bunny",
                    Sex = Sexes.M,
                    HealthInsuranceNumber = "123",
                    BirthDate = DateTime.Now
                };
                Insert(patientOrig);
                Insert(new dbPatient(Name: "Fen", Surname: "Funny", Sex: Sexes.None, BirthDate: DateTime.Now));

                Insert(new dbPatient());
                
                foreach (var patient in Query<dbPatient>().Where(x => x != null).OrderBy(x => x.Id))
                {
                    Console.WriteLine("{0}, {1}, {2}, {3}, {4}", patient.Id, patient.FullName, patient.BirthDate, patient.Sex, patient.HealthInsuranceNumber);
                }
                Console.WriteLine("====================================");
                
                // Insert has already written last_insert_rowid into patientOrig.Id, and that id is
                // what lets the Update and Delete below target the row.
                Console.WriteLine("New inserted Id: {0}", patientOrig.Id);
                patientOrig.Sex = Sexes.F;
                Update(patientOrig);
                foreach (var patient in Query<dbPatient>().Where(x => x != null).OrderBy(x => x.Id))
                {
                    Console.WriteLine("{0}, {1}, {2}, {3}, {4}", patient.Id, patient.FullName, patient.BirthDate, patient.Sex, patient.HealthInsuranceNumber);
                }
                Console.WriteLine("====================================");
                Delete(patientOrig);
                foreach (var patient in Query<dbPatient>().Where(x => x != null).OrderBy(x => x.Id))
                {
                    Console.WriteLine("{0}, {1}, {2}, {3}, {4}", patient.Id, patient.FullName, patient.BirthDate, patient.Sex, patient.HealthInsuranceNumber);
                }
                Console.WriteLine("====================================");
                // This patient is never inserted, so its Id is whatever dbPatient assigns by
                // default, and the Update and Delete below match against that value.
                var patient_non = new dbPatient() { Name = "Carvalhio" };
                
                // Shouldn't work
                Update(patient_non);
                Delete(patient_non);
                
                Insert(new dbUser());
                foreach (var user in Query<dbUser>().Where(x => x != null).OrderBy(x => x.Id))
                {
                    Console.WriteLine("{0}, {1}, {2}, {3}", user.Id, user.Username, user.Password, user.FullName);
                }
                Console.WriteLine("====================================");
                
                Insert(new dbExamination());
                foreach (var ex in Query<dbExamination>().Where(x => x != null).OrderBy(x => x.Id))
                {
                    Console.WriteLine("{0}, {1}, {2}, {3}, {4}", ex.Id, ex.PatientId, ex.UserId, ex.ExaminationTime, ex.Comment);
                }
                Console.WriteLine("====================================");
                
                Insert(new dbImage());
                foreach (var img in Query<dbImage>().Where(x => x != null).OrderBy(x => x.Id))
                {
                    Console.WriteLine("{0}, {1}, {2}, {3}", img.Id, img.ExaminationId, img.FileName, img.Position);
                }
                Console.WriteLine("====================================");
                
                var birthmark_non = new dbBirthmark();
                
                // Delete uses the Id that Insert just set, so the row is removed again. Inserting
                // the same object after changing its fields then creates a new row with a new Id.
                Insert(birthmark_non);
                Delete(birthmark_non);

                birthmark_non.xLocation = 234;
                birthmark_non.yLocation = 123;
                birthmark_non.Position = ImagePositions.Front;

                Insert(birthmark_non);

                foreach (var birthmark in Query<dbBirthmark>())
                {
                    Console.WriteLine("{0}", birthmark.FirstBirthmarkTime);
                }
                Console.WriteLine("====================================");
            }
        }

        /// <summary>
        /// Vilka tabeller som finns kan man se i filen CreateScheme.sql
        /// </summary>
        /// <typeparam name="T">typ på tabell</typeparam>
        /// <returns>Lista med alla rader. Exempel att använda:  
        ///     foreach (dbPatient patient in Query&lt;dbPatient&gt;().Where(x => x.Name == "Adam"))
        ///     {
        ///         Console.WriteLine("{0}, {1}, {2}", patient.FullName, patient.BirthDate, patient.Sex);
        ///     }
        /// </returns>
        public static List<T> Query<T>() where T : DatabaseClass
        {
            // ToList runs inside both using blocks, so every row is read before the DataContext
            // and connection are disposed. Callers then filter the returned List in memory, which
            // is why their lambdas can call C# methods such as HashModel. Mapping follows the
            // Table and Column attributes on T.
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                using (DataContext context = new DataContext(connection))
                {
                    var table = context.GetTable<T>();
                    return table.AsQueryable().ToList();
                }
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first value the command produces. For a model whose INSERT
        /// text ends with SELECT last_insert_rowid(), as in dbBirthmarkImage, that value is the new
        /// row id. SQLite reports it as a long, and it is stored in dbc.Id so child rows can
        /// reference it.
        /// </summary>
        public static void Insert(DatabaseClass dbc)
        {
            (var sqlString, var parameters) = dbc.Insert();
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                var command = new SQLiteCommand(sqlString, connection);
                foreach ((var col, var val) in parameters)
                {
                    // Every parameter is bound as DbType.String because the models supply each
                    // value as text, including numeric ids.
                    command.Parameters.Add(col, System.Data.DbType.String).Value = val;
                }
                try
                {
                    connection.Open();
                    var ret = command.ExecuteScalar();
                    dbc.Id = (long)ret;
                }
                finally
                {
                    // Closing in finally leaves the connection closed even when opening or
                    // executing throws; the exception still reaches the caller.
                    connection.Close();
                }
            }
        }

        public static void Update(DatabaseClass dbc)
        {
            (var sqlString, var parameters) = dbc.Update();
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                var command = new SQLiteCommand(sqlString, connection);
                foreach ((var col, var val) in parameters)
                {
                    command.Parameters.Add(col, System.Data.DbType.String).Value = val;
                }
                try
                {
                    connection.Open();
                    // The affected-row count is discarded, so an Id that matches no row changes
                    // nothing and raises no error.
                    command.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        public static void Delete(DatabaseClass dbc)
        {
            (var sqlString, var parameters) = dbc.Delete();
            using (var connection = new SQLiteConnection(ConnectionString))
            {
                var command = new SQLiteCommand(sqlString, connection);
                foreach ((var col, var val) in parameters)
                {
                    command.Parameters.Add(col, System.Data.DbType.String).Value = val;
                }
                try
                {
                    connection.Open();
                    // As in Update, a missing row is not reported; the row is found only by the
                    // value the model passes as @Id.
                    command.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns the first user whose username equals InputUser and whose stored password equals
        /// the SHA-256 hex of InputPassword, or null when no row matches. A null password is hashed
        /// as an empty string, so HashModel never receives null.
        /// </summary>
        public static dbUser LoginModel(string InputUser, string InputPassword)
        {
            var FoundUsers = Query<dbUser>().Where(x => x.Username == InputUser && x.Password == HashClass.HashModel(InputPassword ?? string.Empty));
            
            dbUser res = null;
            if (FoundUsers.Any()) { res = FoundUsers.First(); }
            return res;
        }
    }
}
