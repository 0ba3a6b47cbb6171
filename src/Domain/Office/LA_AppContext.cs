/*
 * Carries the current user and four save, open and close flags, and resolves a user id from them
 * or from configuration.
 */
namespace CynoNo.Domain.Office
{
    using CynoNo.Domain.Xml;
    using CynoNo.Helpers;
    using System;

    public class LA_AppContext
    {
        public UserInfo UserInfo { get; set; }

        public bool IsSilentSave { get; set; }

        public bool IsSilentOpen { get; set; }

        public bool IsFileSave { get; set; }

        public bool IsBeforeClose { get; set; }

        #region Function
        /// <summary>
        /// Get current user id
        /// </summary>
        /// <returns></returns>
        public string GetUserId()
        {
            // The user object's id wins when set, and empty strings count as missing, so an empty
            // Id falls through to the configured id and then to null.
            if (!CheckingHelper.IsNull(UserInfo) && !String.IsNullOrEmpty(UserInfo.Id))
            {
                return UserInfo.Id;
            }
            else if (!String.IsNullOrEmpty(ConfigHelper.ConfigUserId))
            {
                return ConfigHelper.ConfigUserId;
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
