using System.ComponentModel;
using System.Windows.Forms;
using Utils;
using Container.Presenters.Interfaces;

namespace Container.HelpControl.SupportTicket
{
}
