using Container.Services.Config;

namespace Container.StaticData
{
}
