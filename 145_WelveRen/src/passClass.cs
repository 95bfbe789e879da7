/*
 * Holds one static status string, "0" at start, shared across classes.
 */
namespace WelveRen
{
    class passClass
    {
        private static string thisTag="0";
        public static string ThisTag
        {
            get { return thisTag; }
            set { thisTag = value; }
        }

    }
}
