using System.Security.Principal;

namespace Brisalia.Commons.Security
{
    public class Identity : IIdentity
    {
        public string AuthenticationType { get; set; }

        /// <summary>
        /// Any non-null type marks the identity authenticated, so the parameterless constructor
        /// gives an unauthenticated identity.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return AuthenticationType != null; }
        }

        public string Name { get; set; }

        public Identity()
        {
        }

        public Identity(string name, string authenticationType)
        {
            Name = name;
            AuthenticationType = authenticationType;
        }
    }
}
