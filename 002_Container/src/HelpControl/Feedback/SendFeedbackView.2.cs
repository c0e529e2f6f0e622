using Container.Presenters.Interfaces;
using Container.StaticData;
using System.ComponentModel;
using System.Windows.Forms;

namespace Container.HelpControl.Feedback
{
}
