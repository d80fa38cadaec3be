/*
 * Generic contract for a named, coded node whose SubItems list holds further T items.
 */
namespace Brisalia.Auth.Contracts
{
    using System.Collections.Generic;

    public interface IItem<T>
    {
        string Name { get; set; }
        string Code { get; set; }

        List<T> SubItems { get; set; }
    }
}
