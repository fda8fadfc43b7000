/*
 * Stores VPN settings as name and value rows. Reads return every row, or one value looked up by a
 * trimmed, case-insensitive name, with errors logged and replaced by an empty list or string.
 * Insert updates or adds a row, and Save submits the change, logging instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using System.Transactions;
using AdministratorConsole.Core.Models;

namespace AdministratorConsole.Core.DataAccess
{
    public class VpnSettingsDataRepository : IVpnSettingsDataRepository
    {
        private IRevitDataContext _dbContext;
        
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public VpnSettingsDataRepository(string connectionString)
        {
            _dbContext = new RevitDataContext(connectionString);
        }

        public VpnSettingsDataRepository(IRevitDataContext context)
        {
            _dbContext = context;
        }



        public List<VpnSetting> GetAllSettings()
        {
            try
            {
                // The identity Select leaves the rows unchanged; ToList runs the query inside the
                // try, so failures are caught.
                return _dbContext.VpnSettings.Select(setting => setting).ToList();
            }
            catch (Exception ex)
            {
                _Log.Error("GetAllSettings(): An exception occured retrieving VPN Settings.", ex);
                return new List<VpnSetting>();
            }
        }


        /// <summary>
        /// Returns an empty string both when no row has the name and when the lookup fails. That
        /// includes two names matching after trimming and lowercasing, because SingleOrDefault
        /// throws then.
        /// </summary>
        public string GetSetting(string setting)
        {
            try
            {
                VpnSetting value = _dbContext.VpnSettings.SingleOrDefault(vps => vps.Name.Trim().ToLower() == setting.Trim().ToLower());
                if (value != null)
                    return value.Value;
                return "";
            }
            catch (Exception ex)
            {
                _Log.Error("GetSetting(" + setting + "): An exception occured retrieving VPN Setting.", ex);
                return "";
            }
        }



        /// <summary>
        /// Upsert: an existing row has its value updated in one submit, otherwise a new row is
        /// inserted. Because Save swallows errors, a failed write leaves the previous state, and the
        /// caller is not told.
        /// </summary>
        public void Insert(string name, string value)
        {
            VpnSetting setting = null;

            try
            {
                // Unlike GetSetting, the name must match exactly, so "Host" and "host " are
                // different rows here. A lookup error ends the call without writing anything.
                setting = _dbContext.VpnSettings.SingleOrDefault(vs => vs.Name == name);
            }
            catch (Exception ex)
            {
                _Log.Error("Insert(" + name + "): An exception occured retrieving a VPN Setting.", ex);
                return;
            }

            if(setting != null)
            {
                // Value is changed on the row returned by the context, and Save submits that
                // pending change as an update.
                setting.Value = value;
                Save();
                return;
            }

            VpnSetting insert = new VpnSetting();
            insert.Name = name;
            insert.Value = value;

            _dbContext.VpnSettings.InsertOnSubmit(insert);
            Save();
        }

        

        public void Save()
        {
            try
            {
                _dbContext.SubmitChanges();
            }
            catch (Exception ex)
            {
                // Unlike Save in the user group repositories, this one does not rethrow.
                _Log.Error("Save(): An exception occured updating the database", ex);
            }
        }
    }
}
