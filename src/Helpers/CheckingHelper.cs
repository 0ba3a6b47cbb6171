/*
 * Static predicates and UI guards for the add-in, none of which keep state. They cover null and
 * empty tests, mapping ApplicationTypes values onto application and release families, and access
 * checks on an Entry's UserAccess. A few helpers set a button's Enabled flag from the current
 * selection. The family checks are built from the single-value checks, so IsWord(Word2010) is true
 * through IsWord2010. The open-button guard may show a message before it sets the flag.
 */
using System;
using System.Windows.Forms;
using CynoNo.Domain.Enums;
using CynoNo.Domain.Office;
using CynoNo.Domain.Xml;
using FentaVikResources.Properties;

namespace CynoNo.Helpers
{
    public class CheckingHelper
    {
        public static bool IsNotNull(object obj)
        {
            return !IsNull(obj);
        }

        public static bool IsNull(object obj)
        {
            return obj == null;
        }

        /// <summary>
        /// ReferenceEquals tests object identity, so a dynamic value is checked for null without
        /// dispatching == to whatever its runtime type provides.
        /// </summary>
        public static bool IsNullDynamic(dynamic obj)
        {
            return ReferenceEquals(null, obj);
        }

        public static bool IsNotNullOrEmpty(String str)
        {
            return !IsNullOrEmpty(str);
        }

        public static bool IsNullOrEmpty(String str)
        {
            return String.IsNullOrEmpty(str);
        }

        /// <summary>
        /// This is true only when entry is non-null and its EId equals str2 by ordinal comparison.
        /// str2 must not be null, because it is the receiver of Equals.
        /// </summary>
        public static bool Equals(Entry entry, String str2)
        {
            return IsNotNull(entry) && str2.Equals(entry.EId);
        }

        public static bool IsWord2007(ApplicationTypes applicationType)
        {
            return (applicationType == ApplicationTypes.Word2007);
        }

        public static bool IsExcel2007(ApplicationTypes applicationType)
        {
            return (applicationType == ApplicationTypes.Excel2007);
        }

        public static bool IsPowerPoint2007(ApplicationTypes applicationType)
        {
            return (applicationType == ApplicationTypes.PowerPoint2007);
        }
        public static bool IsWord2010(ApplicationTypes applicationType)
        {
            return (applicationType == ApplicationTypes.Word2010);
        }

        public static bool IsExcel2010(ApplicationTypes applicationType)
        {
            return (applicationType == ApplicationTypes.Excel2010);
        }

        public static bool IsPowerPoint2010(ApplicationTypes applicationType)
        {
            return (applicationType == ApplicationTypes.PowerPoint2010);
        }

        
        public static bool IsWord(ApplicationTypes applicationType)
        {
            return IsWord2007(applicationType) || IsWord2010(applicationType);
        }

        public static bool IsExcel(ApplicationTypes applicationType)
        {
            return IsExcel2007(applicationType) || IsExcel2010(applicationType);
        }

        public static bool IsPowerPoint(ApplicationTypes applicationType)
        {
            return IsPowerPoint2007(applicationType) || IsPowerPoint2010(applicationType);
        }

        /// <summary>
        /// This is true for any of the three 2010 values and false for every 2007 value.
        /// </summary>
        public static bool Is2010(ApplicationTypes applicationType)
        {
            return (IsExcel2010(applicationType) || IsWord2010(applicationType) || IsPowerPoint2010(applicationType));
        }

        public static bool Is2007(ApplicationTypes applicationType)
        {
            return (IsExcel2007(applicationType) || IsWord2007(applicationType) || IsPowerPoint2007(applicationType));
        }

        /// <summary>
        /// Read-only means readable but not writable, and a null entry gives false. A non-null
        /// entry must carry a UserAccess, since it is dereferenced without a check.
        /// </summary>
        public static bool IsReadOnly(Entry entry)
        {
            return ((entry != null) && entry.UserAccess.CanRead && !entry.UserAccess.CanWrite);
        }

        /// <summary>
        /// Returns the given entry unchanged, or a new default Entry when it is null, so callers
        /// can read members without checking for null.
        /// </summary>
        public static Entry CheckIsAppEntryIsNullAndCreate(Entry appEntry)
        {
            return appEntry ?? new Entry();
        }

        /// <summary>
        /// Signed-in state depends only on whether the context returns a non-empty user id.
        /// </summary>
        public static bool Islogged(LA_AppContext appContext)
        {
            return !string.IsNullOrEmpty(appContext.GetUserId());
        }

        public static bool HasOpenedDocument(Entry appEntry)
        {
            return (appEntry != null);
        }

        /// <summary>
        /// Saving is enabled only when a node is selected, that node is a page, and the file name
        /// has a non-whitespace character. A name of "  " keeps the button disabled.
        /// </summary>
        public static void CheckIfCanSave(LevelNode selectedLevelNode, Button saveButton, String fileName)
        {
            saveButton.Enabled = selectedLevelNode != null && selectedLevelNode.IsPage && !String.IsNullOrWhiteSpace(fileName);
        }

        public static void CheckIfCanOpen(Entry selectedEntry, Button openButton)
        {
            // The message appears before Enabled is set, so the user learns why the button stays
            // off. With no selection, the button is disabled without a message.
            if (selectedEntry != null)
            {
                if (!selectedEntry.UserAccess.CanRead)
                {
                    DialogHelper.ShowInfoMessage(Resources.NotReadInfo, Resources.NotReadInfoCaption);
                }
                openButton.Enabled = selectedEntry.UserAccess.CanRead;
            }
            else
            {
                openButton.Enabled = false;
            }
        }

        public static bool IsHaveWindows(dynamic application)
        {
            // The null check comes first because accessing Windows on a null dynamic throws at run
            // time.
            return !IsNullDynamic(application) && application.Windows.Count > 0;
        }      
    }
}
