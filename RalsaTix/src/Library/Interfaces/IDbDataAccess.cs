/*
 * An empty interface: it declares no members for an implementer to provide.
 */
namespace RalsaTix.Library.Interfaces
{
    public interface IDbDataAccess
    {
    }
}
