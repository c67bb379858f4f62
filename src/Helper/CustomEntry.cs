/*
 * Entry subclass with no members of its own, so it acts exactly as Entry.
 */
namespace TorroRel.Helper
{
    public class CustomEntry : Entry
    {

    }
}
