namespace CynoNo.Domain.Xml
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A notebook of the user; not mapped to XML attributes, so it is filled in code.
    /// </summary>
    public class Notebook
    {
        /// <summary>
        /// Notebook Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Check is default type
        /// </summary>
        public Boolean IsDefault { get; set; }

        /// <summary>
        /// Notebook Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Display Notebook name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns Name so list controls show the notebook name; a null Name shows as empty.
            return Name;
        }
    }

    public class UserInfo
    {
        /// <summary>
        /// Notebooks starts empty rather than null, so callers can add or enumerate without a null
        /// check.
        /// </summary>
        public UserInfo()
        {
            Notebooks = new List<Notebook>();
        }
        /// <summary>
        /// User Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// User FullName
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// User Email
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Notebook items collections
        /// </summary>
        public List<Notebook> Notebooks { get; set; }
    }
}
