using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;

using log4net;


namespace AdministratorConsole.Core.Models.DB
{
    /// <summary>
    /// Writes an uploaded spreadsheet to disk in the constructor, then reads user rows from each
    /// sheet through the ACE OLE DB provider.
    /// </summary>
    public class UserSpreadsheet
    {
        private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private String spreadsheetFileLocation;

        private List<RevitUser> revitUsers = new List<RevitUser>();

        /// <summary>
        /// The automaticPasswordAppendText parameter is not used here. The file is written before
        /// any read, and the result of the write is ignored.
        /// </summary>
        public UserSpreadsheet(String spreadsheetFileLocation, Byte[] spreadsheetContent, String automaticPasswordAppendText)
        {
            this.spreadsheetFileLocation = spreadsheetFileLocation;
            this.WriteFile(spreadsheetFileLocation, spreadsheetContent);
        }

        public SpreadUploadResult ReadSpreadsheet()
        {
            // An empty or whitespace path returns SpreadsheetEmpty without opening anything. A
            // null path throws.
            if (spreadsheetFileLocation.Trim().Length > 0)
            {
                OleDbConnection spreadsheetConnection;
                OleDbCommand spreadsheetSelect = null;
                DataSet spreadsheetDataSet = null;
                try
                {
                    // HDR=YES takes column names from the first row. IMEX=1 reads mixed-type
                    // columns as text, so values arrive as strings.
                    spreadsheetConnection = new OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + spreadsheetFileLocation + ";Extended Properties=\"Excel 12.0;HDR=YES;IMEX=1;\"");
                    spreadsheetConnection.Open();
                }
                catch (Exception ex)
                {
                    _Log.Error("ReadSpreadsheet(): An exception occured creating the spreadsheet connection.", ex);
                    spreadsheetConnection = null;
                    // A file the provider cannot open is reported as the wrong spreadsheet type.
                    return SpreadUploadResult.InvalidSpreadsheetType;
                }

                List<String> spreadsheetTables = new List<String>();
                DataTable spreadsheetSchema;
                try
                {
                    String dataSource = null;
                    String initialCatalog = null;
                    String location = null;
                    String tableType = "TABLE";
                    spreadsheetSchema = spreadsheetConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new Object[] { dataSource, initialCatalog, location, tableType });
                }
                catch (Exception ex)
                {
                    _Log.Error("ReadSpreadsheet(): An exception occured creating the spreadsheet database schema.", ex);
                    spreadsheetConnection.Close();
                    spreadsheetSchema = null;
                    spreadsheetConnection = null;
                    return SpreadUploadResult.InvalidSpreadsheetSchema;
                }

                foreach (DataRow spreadsheetRow in spreadsheetSchema.Rows)
                {
                    if (spreadsheetRow["TABLE_NAME"].ToString().Trim().Length > 0)
                    {
                        // Only entries whose name contains '$' are worksheets or named ranges, so
                        // other schema entries are skipped.
                        if (spreadsheetRow["TABLE_NAME"].ToString().Contains('$'))
                        {
                            spreadsheetTables.Add(spreadsheetRow["TABLE_NAME"].ToString());
                        }
                    }
                }

                foreach (String tableName in spreadsheetTables)
                {
                    // The table name comes from the schema and is bracketed so that names
                    // containing spaces or '$' parse.
                    spreadsheetSelect = new OleDbCommand("SELECT * FROM [" + tableName + "]", spreadsheetConnection);
                    spreadsheetDataSet = new DataSet();

                    OleDbDataAdapter spreadsheetAdapter = new OleDbDataAdapter() { SelectCommand = spreadsheetSelect };
                    try
                    {
                        spreadsheetAdapter.Fill(spreadsheetDataSet);
                        Boolean emailColumnFound = false;
                        Boolean firstnameColumnFound = false;
                        Boolean lastnameColumnFound = false;
                        Boolean revitUsernameColumnFound = false;
                        Boolean ldapAuthenticationColumnFound = false;
                        foreach (DataColumn spreadsheetColumn in spreadsheetDataSet.Tables[0].Columns)
                        {
                            // The match is exact and case-sensitive, so a header such as "Email"
                            // does not count as the email column.
                            switch (spreadsheetColumn.ColumnName)
                            {
                                case "email":
                                    {
                                        emailColumnFound = true;
                                        break;
                                    }
                                case "firstname":
                                    {
                                        firstnameColumnFound = true;
                                        break;
                                    }
                                case "lastname":
                                    {
                                        lastnameColumnFound = true;
                                        break;
                                    }
                                case "revit username":
                                    {
                                        revitUsernameColumnFound = true;
                                        break;
                                    }
                                case "ldap authentication":
                                    {
                                        ldapAuthenticationColumnFound = true;
                                        break;
                                    }
                                default:
                                    {
                                        break;
                                    }
                            }
                        }

                        if (!emailColumnFound || !firstnameColumnFound || !lastnameColumnFound)
                        {
                            // If a sheet lacks a required column, this closes the connection and
                            // returns right away. Users read from earlier sheets stay in
                            // RevitUsers.
                            spreadsheetConnection.Close();
                            return SpreadUploadResult.MissingSpreadsheetColumns;
                        }

                        foreach (DataRow userRow in spreadsheetDataSet.Tables[0].Rows)
                        {
                            RevitUser revitUser = new RevitUser();
                            // Each imported row gets new identifiers, so importing the same sheet
                            // twice adds duplicate users. The email also serves as AutodeskId.
                            revitUser.InternalId = Guid.NewGuid().ToString();
                            revitUser.ExternalId = Guid.NewGuid().ToString();
                            revitUser.AutodeskId = userRow["email"].ToString();
                            revitUser.Email = userRow["email"].ToString();
                            revitUser.Firstname = userRow["firstname"].ToString();
                            revitUser.Lastname = userRow["lastname"].ToString();
                            if (revitUsernameColumnFound)
                            {
                                revitUser.RevitUsername = userRow["revit username"].ToString();
                            }
                            else
                            {
                                revitUser.RevitUsername = "";
                            }
                            if (ldapAuthenticationColumnFound)
                            {
                                // Only "y" (after trimming, any case) enables LDAP. A blank or any
                                // other value leaves it disabled.
                                if (userRow["ldap authentication"].ToString().Trim().ToLower() == "y")
                                {
                                    revitUser.ActiveDirectoryEnabled = true;
                                }
                                else
                                {
                                    revitUser.ActiveDirectoryEnabled = false;
                                }
                            }
                            else
                            {
                                revitUser.ActiveDirectoryEnabled = false;
                            }
                            revitUser.DateCreated = DateTime.Now;
                            this.revitUsers.Add(revitUser);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A sheet that fails to read is logged and skipped. The upload still
                        // reports Successful, and rows already added from that sheet remain.
                        _Log.Error("ReadSpreadsheet(): An exception occured reading from the spreadsheet.", ex);
                        spreadsheetSelect = null;
                        spreadsheetDataSet = null;
                        continue;
                    }
                }

                spreadsheetConnection.Close();
                spreadsheetSelect = null;
                spreadsheetSchema = null;
                spreadsheetDataSet = null;
                spreadsheetConnection = null;
                return SpreadUploadResult.Successful;
            }
            else
            {
                return SpreadUploadResult.SpreadsheetEmpty;
            }
        }

        private Boolean WriteFile(String filePath, Byte[] fileContents)
        {
            // Creates the parent folder if needed, then overwrites any existing file at the path.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            try
            {
                fileStream.Write(fileContents, 0, fileContents.Length);
                fileStream.Close();
                fileStream = null;
            }
            catch (Exception ex)
            {
                _Log.Error("WriteFile(" + filePath + "): An exception occured writing to the spreadsheet.", ex);
                fileStream.Close();
                fileStream = null;
                return false;
            }
            return true;
        }

        public List<RevitUser> RevitUsers
        {
            get
            {
                return revitUsers;
            }
            set
            {
                revitUsers = value;
            }
        }
    }
}
