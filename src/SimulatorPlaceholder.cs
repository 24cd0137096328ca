/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace PacemakerSimulator
{
    class SimulatorPlaceholder
    {
    }
}
