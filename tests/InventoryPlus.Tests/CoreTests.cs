/*
 * Checks company creation, the financial year, sign-in, access rights and registration, each
 * against a new test company. UpdateNewCompanyDetails sets the year's start date;
 * UpdateFinancialYear and LoadDefaults then read it and the defaults from the company.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Business.Entities.Entities;
using InventoryPlus.Library;
using InventoryPlus.ViewModel;
using ModelBase.Bases;
using Xunit;

namespace InventoryPlus.Tests
{
    public class CoreTests
    {
        [Fact]
        public void NewCompanyIsUpdatedAndAddedToTheRecentList()
        {
            string file = TestCompany.Create();
            var vm = new MainViewModel();
            // AddCompany returns true, and the company row keeps this date as Period and is marked
            // as the startup company. A fresh MainViewModel then lists it as the default with the
            // year text "2025-2026".
            vm.UpdateNewCompanyDetails(new DateTime(2025, 4, 1), "1.2.3.4");

            Assert.True(vm.AddCompany(file));

            var company = Dapper.SimpleCRUD.GetList<company>(DBHelper.Instance.DbConnection).Single();
            Assert.Equal(new DateTime(2025, 4, 1), company.Period);
            Assert.True(company.IsStartupCompany);
            var recent = new MainViewModel().RecentCompanniesColl.Single(s => s.Path == file);
            Assert.Equal("2025-2026", recent.FinancialYear);
            Assert.True(recent.IsDefaultCompany);
        }

        [Fact]
        public void FinancialYearAndDefaultsLoadFromTheCompany()
        {
            TestCompany.Create();
            new MainViewModel().UpdateNewCompanyDetails(new DateTime(2020, 4, 1), "1.0.0.0");

            Utility.Instance.UpdateFinancialYear();
            Utility.Instance.LoadDefaults();

            Assert.Equal(new DateTime(2020, 4, 1), Utility.Instance.FyearStart);
            // A year starting on 1 April 2020 ends one day short of a year later, on 31 March
            // 2021.
            Assert.Equal(new DateTime(2021, 3, 31), Utility.Instance.FyearEnd);
            // Today lies outside that year, so the login date is the last entry date.
            Assert.Equal(new DateTime(2020, 4, 1), Utility.Instance.LoginDate);
            Assert.NotNull(Utility.Instance.DefaultSettings.cashaccount_head);
            Assert.Contains("en-US", Utility.Instance.languageCodsList.Values);
        }

        [Fact]
        public void AdministratorSignsInAndAWrongPasswordIsRefused()
        {
            // No user is signed in here. The right password returns user 1 with the Administrator
            // role, and a wrong one throws instead of returning null.
            TestCompany.Create(signIn: false);
            var service = new AuthenticationService();

            User user = service.AuthenticateUser("admin", "admin");

            Assert.Equal(1, user.Id);
            Assert.Contains("Administrator", user.Roles);
            Assert.Throws<UnauthorizedAccessException>(() => service.AuthenticateUser("admin", "wrong"));
        }

        [Fact]
        public void RightsFollowTheRolesOfTheSignedInUser()
        {
            TestCompany.Create();
            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.Administrator));
            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.VoucherContributor));

            // The user TestCompany.Create leaves signed in passes both checks. After the thread
            // principal is replaced by one holding only SalesView, just that right is granted.
            Thread.CurrentPrincipal = new CustomPrincipal { Identity = new CustomIdentity(2, "clerk", "", DateTime.Now, new[] { "SalesView" }) };
            Assert.True(Utility.Instance.GrantAccess(Utility.AccessRights.SalesView));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.SalesContributor));
            Assert.False(Utility.Instance.GrantAccess(Utility.AccessRights.Administrator));
        }

        [Fact]
        public void AFreshCompanyIsNotRegisteredWhateverCodeIsEntered()
        {
            TestCompany.Create();
            Assert.False(Utility.Instance.IsRegistered());

            // RegisterApp with any code leaves the fresh company unregistered.
            new MainViewModel().RegisterApp("any code");

            Assert.False(Utility.Instance.IsRegistered());
        }
    }
}
