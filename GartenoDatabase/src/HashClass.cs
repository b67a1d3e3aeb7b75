/*
 * Turns a string into the uppercase hex form of its SHA-256 digest, 64 characters long, which is
 * the format stored and compared for user passwords.
 */
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Garteno.Database
{
    public class HashClass
    {
        public static string HashModel(string HashString)
        {
            var sha = System.Security.Cryptography.SHA256.Create();

            var bytes = System.Text.Encoding.ASCII.GetBytes(HashString);

            var hash = sha.ComputeHash(bytes);

            //convert back to a string
            var sb = new System.Text.StringBuilder();
            foreach (var b in hash)
            {
                // X2 writes each byte as two uppercase hex digits; for example, 10 becomes 0A.
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }
    }
}
