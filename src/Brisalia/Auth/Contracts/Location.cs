/*
 * Location implements IItem with itself as T, so SubItems can nest locations into a tree.
 */
namespace Brisalia.Auth.Contracts
{
    using System.Collections.Generic;

    public class Location : IItem<Location>
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public List<Location> SubItems { get; set; }
    }
}
