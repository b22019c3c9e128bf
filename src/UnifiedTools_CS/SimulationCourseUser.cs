/*
 * Holds a course user's id and names. Assigning fullName or name keeps only the text after the
 * first "|", so "7|Ann Lee" gives name "Ann Lee" while fullName still returns "7|Ann Lee".
 * DisplayName prefers name, then fullName, then "?".
 */
namespace UnifiedTools_CS
{
    public class SimulationCourseUser
    {
        public string fullName
        {
            get { return _fullName != null ? _fullName : name; } 
            set 
            { 
                _fullName = value;
                _name = value.IndexOf("|") > -1 ? value.Substring(value.IndexOf("|") + 1) : value; 
            }
        }
        public string DisplayName
        {
            get { return _name != null ? name : _fullName != null ? _fullName : "?"; }
        }
        public string id { get; set; }
        public string name
        {
            get { return _name; }
            set { _name = value.IndexOf("|") > -1 ? value.Substring(value.IndexOf("|") + 1) : value; }
        }
        private string _fullName;
        private string _name;
    }
}
