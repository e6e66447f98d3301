/*
 * Contract giving model types a read-only IsDeleted flag.
 */
namespace MyDay.Models;

public interface IModel
{
    bool IsDeleted { get; }
}
