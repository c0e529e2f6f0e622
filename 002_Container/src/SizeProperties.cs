/*
 * Plain holder for a main form size and a settings ratio.
 */
using System.Drawing;

namespace Container
{
    public class SizeProperties
    {
        public Size MainFormSize;
        
        public double SettingsRatio;
    }
}
