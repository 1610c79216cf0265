/*
 * Joins two to eight strings with single spaces in the order given. For example,
 * StringConcat("Scan", "done", "ok") gives "Scan done ok".
 */
namespace Torratra.Common {
    public static class I18N {
        /// <summary>
        /// A null argument is formatted as empty text, so ("a", null) gives "a " with a trailing
        /// space.
        /// </summary>
        public static string StringConcat(string one, string two) {
            return string.Format("{0} {1}", one, two);
        }

        public static string StringConcat(string one, string two, string three) {
            return string.Format("{0} {1} {2}", one, two, three);
        }

        public static string StringConcat(string one, string two, string three, string four) {
            return string.Format("{0} {1} {2} {3}", one, two, three, four);
        }

        public static string StringConcat(string one, string two, string three, string four, string five) {
            return string.Format("{0} {1} {2} {3} {4}", one, two, three, four, five);
        }

        public static string StringConcat(string one, string two, string three, string four, string five, string six) {
            return string.Format("{0} {1} {2} {3} {4} {5}", one, two, three, four, five, six);
        }

        public static string StringConcat(string one, string two, string three, string four, string five, string six, string seven) {
            return string.Format("{0} {1} {2} {3} {4} {5} {6}", one, two, three, four, five, six, seven);
        }

        /// <summary>
        /// Each overload differs only in its count of placeholders. A longer overload needs one
        /// more {n} and one more argument.
        /// </summary>
        public static string StringConcat(string one, string two, string three, string four, string five, string six, string seven, string eight) {
            return string.Format("{0} {1} {2} {3} {4} {5} {6} {7}", one, two, three, four, five, six, seven, eight);
        }
    }
}
