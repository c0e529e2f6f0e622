using System.Security.Cryptography;
using Container.Services.BackupEngine;
using Container.Services.BackupEngine.BackupDestinations;
using Utils;
using Container.Utils;

namespace Container.Services.BackupEngine.BackupDestinations
{
}
