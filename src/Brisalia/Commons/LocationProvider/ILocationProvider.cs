using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brisalia.Commons.LocationProvider
{
    public interface ILocationProvider
    {
        Task<List<Location>> LoadLocations(LocationType locationType);
    }

    public class Location
    {
        public string Name { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Child locations; left null unless set.
        /// </summary>
        public List<Location> SubItems { get; set; }
    }

    public enum LocationType
    {
        Country,
        State,
        City
    }
}
