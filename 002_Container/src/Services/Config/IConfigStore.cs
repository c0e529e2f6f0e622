/*
 * Loads and saves one whole config object; the XML store's Read returns null before any save.
 */
using Utils;

namespace Container.Services.Config
{
    public interface IConfigStore
    {
        object Read();
        void Save(object objToSave);
    }
}
