/*
 * Tests the database layer against a real SQLite file, garteno.db, which every test creates, fills
 * and deletes again. xUnit builds a new instance of the class for each test, so the constructor
 * leaves each test an empty database that already has its scheme, and the tests of this class,
 * which xUnit runs one after another, never see one another's rows. Most of the checks read back
 * what they wrote: the RoundTrip helper inserts, updates, queries and deletes a model, while the
 * other tests count the rows that the injector writes or capture what TestModels prints.
 */
using Garteno.Database;
using Garteno.Database.Enums;
using Garteno.Database.Models;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

namespace Garteno.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Deleting before creating means that a file left behind by an earlier test, or by a run
        /// that failed, cannot leak rows into this one.
        /// </summary>
        public DatabaseTests()
        {
            // The database and its scheme script are found relative to the working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            DatabaseConnector.DeleteDatabase();
            DatabaseConnector.CreateDatabase();
            DatabaseConnector.CreateDatabaseScheme();
        }

        [Fact]
        public void SetUpTwiceLeavesOneSuperUserAndDeleteRemovesTheFile()
        {
            // Runs the whole set-up a second time on a database that already has its scheme and
            // its super user; the Single assertion below shows that this neither fails nor adds a
            // second user.
            DatabaseConnector.CreateSuperUser();
            DatabaseConnector.CreateDatabase();
            DatabaseConnector.CreateDatabaseScheme();
            DatabaseConnector.CreateSuperUser();

            var user = Assert.Single(DatabaseConnector.Query<dbUser>());
            Assert.Equal("Garteno", user.Username);
            // The password is stored as the HashModel hash of "1234", not as the plain text.
            Assert.Equal(HashClass.HashModel("1234"), user.Password);

            DatabaseConnector.DeleteDatabase();
            Assert.False(File.Exists("garteno.db"));
        }

        [Fact]
        public void LoginNeedsTheRightPassword()
        {
            DatabaseConnector.CreateSuperUser();

            // The ?. turns a null login into an unequal value, so a failed login shows up as a
            // failed assertion and not as a NullReferenceException.
            Assert.Equal("Dermo Skop", DatabaseConnector.LoginModel("Garteno", "1234")?.FullName);
            Assert.Null(DatabaseConnector.LoginModel("Garteno", "4321"));
            Assert.Null(DatabaseConnector.LoginModel("Garteno", null));
        }

        [Fact]
        public void EachModelComesBackAsWritten()
        {
            // The time includes seconds, so each round trip has to keep the time to the second.
            var day = new DateTime(2020, 5, 17, 10, 30, 15);

            var patient = RoundTrip(new dbPatient(Name: "Ada", Surname: "Lind", Sex: Sexes.F, BirthDate: day, HealthInsuranceNumber: "77"),
                p => p.Surname = "Berg");
            Assert.Equal(("Ada Berg", Sexes.F, day, "77"), (patient.FullName, patient.Sex, patient.BirthDate, patient.HealthInsuranceNumber));

            var user = RoundTrip(new dbUser { Username = "ada", Password = "hash", Name = "Ada", Surname = "Lind" }, u => u.Password = "other");
            Assert.Equal(("ada", "other", "Ada Lind"), (user.Username, user.Password, user.FullName));

            var exam = RoundTrip(new dbExamination { PatientId = 3, UserId = 4, ExaminationTime = day, Comment = "ok" }, e => e.Comment = "fine");
            Assert.Equal((3L, 4L, day, "fine"), (exam.PatientId, exam.UserId, exam.ExaminationTime, exam.Comment));

            var image = RoundTrip(new dbImage { ExaminationId = 5, FileName = "a.png", Position = ImagePositions.Back }, i => i.Position = ImagePositions.Left);
            Assert.Equal((5L, "a.png", ImagePositions.Left), (image.ExaminationId, image.FileName, image.Position));

            var birthmark = RoundTrip(new dbBirthmark { PatientId = 6, xLocation = 12, yLocation = 34, Position = ImagePositions.Front, FirstBirthmarkTime = day },
                b => b.yLocation = 56);
            Assert.Equal((6L, 12L, 56L, ImagePositions.Front, day), (birthmark.PatientId, birthmark.xLocation, birthmark.yLocation, birthmark.Position, birthmark.FirstBirthmarkTime));

            var birthmarkImage = RoundTrip(new dbBirthmarkImage(BirthmarkId: 7, FileName: "b.png", Comment: "c", BirthmarkTime: day), b => b.FileName = "d.png");
            Assert.Equal((7L, "d.png", "c", day), (birthmarkImage.BirthmarkId, birthmarkImage.FileName, birthmarkImage.Comment, birthmarkImage.BirthmarkTime));
            // RoundTrip has deleted the model, so the only row left is the one built with new T();
            // its BirthmarkTime was never set and comes back null.
            Assert.Null(Assert.Single(DatabaseConnector.Query<dbBirthmarkImage>()).BirthmarkTime);
        }

        [Fact]
        public void WritingWithoutTheSchemeFails()
        {
            // Gives a database file that has no tables, so every write reaches SQLite and fails
            // there.
            DatabaseConnector.DeleteDatabase();
            DatabaseConnector.CreateDatabase();
            var patient = new dbPatient(Name: "Ada");

            Assert.Throws<SQLiteException>(() => DatabaseConnector.Insert(patient));
            // A failed insert leaves the Id at its default of 0.
            Assert.Equal(0, patient.Id);
            Assert.Throws<SQLiteException>(() => DatabaseConnector.Update(patient));
            Assert.Throws<SQLiteException>(() => DatabaseConnector.Delete(patient));
        }

        /// <summary>
        /// Inserts a second row too, so that Update and Delete are seen to touch their own row only.
        /// </summary>
        private static T RoundTrip<T>(T model, Action<T> change) where T : DatabaseClass, new()
        {
            // The other row is inserted first, so the model gets a different Id; the assertion
            // below checks that Insert writes an Id back to each model.
            var other = new T();
            DatabaseConnector.Insert(other);
            DatabaseConnector.Insert(model);
            Assert.NotEqual(other.Id, model.Id);

            change(model);
            DatabaseConnector.Update(model);
            // The updated row is read back before Delete, so the returned copy shows what Update
            // stored.
            var read = DatabaseConnector.Query<T>().Single(x => x.Id == model.Id);

            DatabaseConnector.Delete(model);
            // After the delete, only the other row is left, and it is still the first one
            // inserted.
            Assert.Equal(other.Id, Assert.Single(DatabaseConnector.Query<T>()).Id);
            return read;
        }

        [Fact]
        public void InjectDataMakesTheRowsOfItsLoops()
        {
            DatabaseInjector.InjectData();

            // The minus one drops ImagePositions.None, which the last assertion shows gets no
            // images; with, for example, five enum values, positions is 4, which gives 36 images,
            // 24 birthmarks and 48 birthmark images.
            var positions = Enum.GetValues(typeof(ImagePositions)).Length - 1;
            Assert.Single(DatabaseConnector.Query<dbUser>());
            Assert.Equal(3, DatabaseConnector.Query<dbPatient>().Count);
            Assert.Equal(9, DatabaseConnector.Query<dbExamination>().Count);
            Assert.Equal(9 * positions, DatabaseConnector.Query<dbImage>().Count);
            Assert.Equal(3 * 2 * positions, DatabaseConnector.Query<dbBirthmark>().Count);
            Assert.Equal(3 * 2 * positions * 2, DatabaseConnector.Query<dbBirthmarkImage>().Count);
            Assert.DoesNotContain(DatabaseConnector.Query<dbImage>(), i => i.Position == ImagePositions.None);
        }

        [Fact]
        public void TestModelsRunsToItsEndAndPrintsItsRows()
        {
            DatabaseConnector.CreateSuperUser();
            // Console output goes to a StringWriter; the finally block puts the old writer back
            // even if TestModels throws, so later tests still print to the real console.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                DatabaseConnector.TestModels();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Dermo, Skop", output.ToString());
            Assert.Contains("Fen Funny", output.ToString());
            // TestModels leaves behind no patient named Ben, and exactly one front birthmark at x
            // 234.
            Assert.DoesNotContain(DatabaseConnector.Query<dbPatient>(), p => p.Name == "Ben");
            Assert.Single(DatabaseConnector.Query<dbBirthmark>(), b => b.xLocation == 234 && b.Position == ImagePositions.Front);
        }
    }
}
