/*
 * Holds two fixed values in a generic base. The nested subclasses give those values meaningful
 * getter names, and the base's protected constructor means a pair can only be created through
 * them.
 */
namespace UserTracker
{
    public class Pairs
    {
        public class Pair<T, U>
        {
            protected readonly T value1;
            protected readonly U value2;

            /// <summary>
            /// Protected, so only subclasses can build a pair; the readonly fields keep both values
            /// fixed once construction ends.
            /// </summary>
            protected Pair(T value1, U value2)
            {
                this.value1 = value1;
                this.value2 = value2;
            }
        }

        /// <summary>
        /// The username goes in the first slot and the company in the second, matching the getter
        /// order below.
        /// </summary>
        public class UserNameCompanyPair : Pair<string, string>
        {
            public UserNameCompanyPair(string username, string company) : base(username, company)
            {
            }

            public string GetUsername()
            {
                return value1;
            }

            public string GetCompany()
            {
                return value2;
            }
        }

        /// <summary>
        /// The integer user id goes in the first slot and the profile URL in the second.
        /// </summary>
        public class UIDProfileUrlPair : Pair<int, string>
        {
            public UIDProfileUrlPair(int uid, string profileUrl) : base(uid, profileUrl)
            {
            }

            public int GetUID()
            {
                return value1;
            }

            public string GetProfileUrl()
            {
                return value2;
            }
        }
    }
}
