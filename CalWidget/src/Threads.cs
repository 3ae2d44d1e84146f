/*
 * Subclasses CalContent with an empty constructor, so construction only runs the base class's
 * parameterless constructor.
 */
namespace CalWidget
{
    class Threads : CalContent
    {
        public Threads()
        {

        }
    }
}
