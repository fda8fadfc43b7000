/*
 * Defines data access for VPN settings: list them all, read one value by name, insert a name/value
 * pair, and save.
 */
using AdministratorConsole.Core.Models.DB;
using System.Collections.Generic;
using System.Data.Linq;

namespace AdministratorConsole.Core.DataAccess
{
    public interface IVpnSettingsDataRepository
    {
        List<VpnSetting> GetAllSettings();
        string GetSetting(string setting);
        void Insert(string name, string value);
        void Save();
    }
}
