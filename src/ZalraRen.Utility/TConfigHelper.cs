namespace ZalraRen.Utility
{
    /// <summary>Settings of the program read from Web.config.</summary>
    public static class TConfigHelper
    {
        /// <summary>The id of the administrators' role (appSettings AdminRoleId).</summary>
        public static string GetAdminRoleId()
        {
            return ConfigHelper.AppSettings("AdminRoleId");
        }
    }
}
