/*
 * Empty abstract base type that most action classes in this namespace derive from.
 */
namespace Breeze2.Controller.Actions
{
    public abstract class ActionBase
    {
    }
}
