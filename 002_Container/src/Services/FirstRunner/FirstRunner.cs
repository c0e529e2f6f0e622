using Container.Services.Config;
using Container.Services.BackupEngine.BackupDestinations;
using System.Security.Cryptography;
using Container.Services.BackupEngine;
using Container.StaticData;

namespace Container.Services.FirstRunner
{
}
