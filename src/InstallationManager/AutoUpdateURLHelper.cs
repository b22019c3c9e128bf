namespace InstallationManager
{
    public static class AutoUpdateURLHelper
    {
        public enum AutoUpdateLocationEnum
        {
            Release,
            Beta
        }

        /// <summary>
        /// Release gives url unchanged. Beta puts the file into a folder beside it, named
        /// customBetaLocation or "beta": "http://h/d/p.zip?rnd=1" gives "http://h/d/beta/p.zip?rnd=1".
        /// </summary>
        public static string GetURL(string url, AutoUpdateLocationEnum location, string customBetaLocation = null)
        {
            if (location == AutoUpdateLocationEnum.Release)
            {
                return url;
            }
            int queryStart = url.IndexOf('?');
            string path = queryStart < 0 ? url : url.Substring(0, queryStart);
            return url.Insert(path.LastIndexOf('/') + 1, (customBetaLocation ?? "beta") + "/");
        }
    }
}
