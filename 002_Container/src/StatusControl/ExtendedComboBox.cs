using System.ComponentModel;
using System.Windows.Forms;
using Utils;

namespace Container.StatusControl
{
}
