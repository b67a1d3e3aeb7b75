/*
 * Fills the database with random test records from Bogus fakers. It inserts users first, then for
 * each patient its examinations, with one image per image position, and its birthmarks together
 * with their images. Each Insert writes the new row id back into its object, and that id is copied
 * into the child's foreign key before the child is inserted, so the insertion order matters. Image
 * file names come from the ./Images/ folder when it has files; otherwise an empty name is used.
 * With the default counts and N position names, one run adds 1 user, 3 patients, 9 examinations,
 * 9(N−1) images, 6(N−1) birthmarks and 12(N−1) birthmark images.
 */
using Bogus;
using Bogus.DataSets;
using Garteno.Database.Enums;
using Garteno.Database.Models;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ImagePositions = Garteno.Database.Enums.ImagePositions;

namespace Garteno.Database
{
    public class DatabaseInjector
    {
        private static Faker<dbPatient> PatientFaker = new Faker<dbPatient>()
            .RuleFor(o => o.Name, f => f.Name.FirstName())
            .RuleFor(o => o.Surname, f => f.Name.LastName())
            .RuleFor(o => o.BirthDate, f => f.Date.Past(1))
            .RuleFor(o => o.Sex, f => f.PickRandomWithout<Sexes>(Sexes.None)) // Undefined as excluded sex value
            .RuleFor(o => o.HealthInsuranceNumber, f => f.Random.Int(0, 2147483647).ToString());

        private static Faker<dbUser> UserFaker = new Faker<dbUser>()
            .RuleFor(o => o.Name, f => f.Name.FirstName())
            .RuleFor(o => o.Surname, f => f.Name.LastName())
            .RuleFor(o => o.Username, (f, u) => f.Internet.UserName(u.Name, u.Surname))
            .RuleFor(o => o.Password, f => f.Internet.Password(10, false, "\\w", ""));

        private static Faker<dbExamination> ExaminationFaker = new Faker<dbExamination>()
            .RuleFor(o => o.ExaminationTime, f => f.Date.Past(1))
            .RuleFor(o => o.Comment, f => f.Lorem.Sentences(f.Random.Int(1, 4), "\n"));

        private static Faker<dbImage> ImageFaker = new Faker<dbImage>()
            .RuleFor(o => o.FileName, f => f.System.FileName(".png"));

        private static Faker<dbBirthmark> BirthmarkFaker = new Faker<dbBirthmark>()
            .RuleFor(o => o.FirstBirthmarkTime, f => f.Date.Past(1))
            .RuleFor(o => o.yLocation, f => f.Random.Int(0, 300))
            .RuleFor(o => o.xLocation, f => f.Random.Int(0, 300));

        private static Faker<dbBirthmarkImage> BirthmarkImageFaker = new Faker<dbBirthmarkImage>()
            .RuleFor(o => o.BirthmarkTime, f => f.Date.Past(1))
            .RuleFor(o => o.Comment, f => f.Lorem.Sentences(f.Random.Int(1, 2), "\n"))
            .RuleFor(o => o.FileName, f => f.System.FileName(".png"));

        private static string[] positions_array = Enum.GetNames(typeof(ImagePositions));
        /// <summary>
        /// Static and kept between calls, so if the folder is missing on a later call, the names
        /// from an earlier call are reused.
        /// </summary>
        private static string[] image_names = null;
        
        public static void InjectData(
            int patientCount = 3,
            int examinationCount = 3,
            int userCount = 1,
            int birthmarkCount = 2,
            int birthmarkImageCount = 2)
        {
            if (Directory.Exists("./Images/")) 
            {
                image_names = Directory.GetFiles("./Images/");
                for (int i = 0; i < image_names.Length; i++)
                {
                    image_names[i] = Path.GetFileName(image_names[i]);
                }
            }

            // Guarantees at least one entry, so the random index picks below always have a valid
            // range.
            if ((image_names?.Length ?? 0) == 0) { image_names = new string[] { "" }; }
            var randomizer = new Randomizer();
            for (int i = 0; i < userCount; i++)
            {
                var user = UserFaker.Generate();
                DatabaseConnector.Insert(user);
            }
            // Ids are read back after the inserts and include users already stored; at least one
            // user row is needed for the index pick below to have a valid range.
            var user_indices = DatabaseConnector.Query<dbUser>().Select(x => x.Id).ToArray();
            for (int i = 0; i < patientCount; i++)
            {
                var patient = PatientFaker.Generate();
                DatabaseConnector.Insert(patient);
                for (int j = 0; j < examinationCount; j++)
                {
                    var exam = ExaminationFaker.Generate();
                    exam.PatientId = patient.Id;
                    // Bogus Randomizer.Int includes its upper bound, hence Length - 1; for
                    // example, three users give indices 0 to 2.
                    exam.UserId = user_indices[randomizer.Int(0, (user_indices.Length - 1))];
                    DatabaseConnector.Insert(exam);

                    // Starts at 1 and skips the first name, which Enum.GetNames returns in value
                    // order, so each examination gets one image per remaining position.
                    for (int k = 1; k < positions_array.Length; k++)
                    {
                        var image = ImageFaker.Generate();
                        image.ExaminationId = exam.Id;
                        image.FileName = image_names[randomizer.Int(0, (image_names.Length - 1))];
                        image.Position = (ImagePositions)Enum.Parse(typeof(ImagePositions), positions_array[k]);
                        DatabaseConnector.Insert(image);
                    }
                }

                for (int j = 0; j < birthmarkCount; j++)
                {
                    for (int k = 1; k < positions_array.Length; k++)
                    {
                        var birthmark = BirthmarkFaker.Generate();
                        birthmark.PatientId = patient.Id;
                        birthmark.Position = (ImagePositions)Enum.Parse(typeof(ImagePositions), positions_array[k]);
                        DatabaseConnector.Insert(birthmark);
                        for (int l = 0; l < birthmarkImageCount; l++)
                        {
                            var birthmarkImage = BirthmarkImageFaker.Generate();
                            birthmarkImage.BirthmarkId = birthmark.Id;
                            birthmarkImage.FileName = image_names[randomizer.Int(0, (image_names.Length - 1))];
                            DatabaseConnector.Insert(birthmarkImage);
                        }
                    }
                }
            }
        }
    }
}
