/*
 * Carries company data to the company pages: the add and index models hold plain values, while the
 * edit model builds a user-search model on demand from its own company and user list.
 * SearchUserseViewModel starts with UsersSearched false, so a view can tell a first render from
 * one shown after a search.
 */
using AdministratorConsole.Core.Helpers;
using AdministratorConsole.Core.Models.DB;
using AdministratorConsole.Models.Shared.MenuNavigation;
using AdministratorConsole.Properties;
using System.Collections.Generic;

namespace AdministratorConsole.Models.CompanyController
{
    public class AddViewModel
    {
        public Company CurrentCompany { get; set; }
    }

    public class EditViewModel
    {
        public EditViewModel()
        {
            RevitUsers = new List<RevitUser>();
        }

        public Company CurrentCompany { get; set; }
        public List<RevitUser> RevitUsers { get; set; }

        /// <summary>
        /// Each read builds a new instance that shares this model's RevitUsers list and company
        /// reference, so changes to that list show through; UsersSearched stays false.
        /// </summary>
        public SearchUserseViewModel SearcUserseViewModel
        {
            get
            {
                return new SearchUserseViewModel()
                {
                    CurrentCompany = CurrentCompany,
                    RevitUsers = RevitUsers                    
                };
            }
        }
    }

    public class IndexViewModel
    {
        public RevitUser CurrentRevitUser { get; set; }
        public List<Company> Companies { get; set; }
    }

    public class SearchUserseViewModel
    {
        public SearchUserseViewModel()
        {   
            UsersSearched = false;
        }

        public Company CurrentCompany { get; set; }
        public List<RevitUser> RevitUsers { get; set; }  
        public bool UsersSearched { get; set; }                               
    }
}
