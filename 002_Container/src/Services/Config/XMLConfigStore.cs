using Utils;

namespace Container.Services.Config
{
}
