using System;
using System.Collections.Generic;

namespace Garteno.Database.Models
{
    /// <summary>
    /// Base of the models: each builds its own parameterised SQL, which DatabaseConnector runs.
    /// </summary>
    public abstract class DatabaseClass
    {
        /// <summary>
        /// Dates are stored as text in this form.
        /// </summary>
        public const string DateTimePattern = "yyyy-MM-dd HH:mm:ss";

        public abstract Int64 Id { get; set; }

        public abstract (string, List<(string, string)>) Insert();

        public abstract (string, List<(string, string)>) Update();

        public abstract (string, List<(string, string)>) Delete();
    }
}
