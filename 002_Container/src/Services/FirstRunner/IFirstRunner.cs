/*
 * First-run setup; FirstRunner's version finishes its work before returning its Task.
 */
using System.Threading.Tasks;

namespace Container.Services.FirstRunner
{
    public interface IFirstRunner
    {
        Task Run();
    }
}
