/*
 * Declares a Canvas subclass whose empty constructor adds nothing to the base Canvas.
 */
using System.Windows.Controls;

namespace PacemakerSimulator
{
    public class EKGCanvas : Canvas
    {
        public EKGCanvas()
        {
            
        }
    }
}
