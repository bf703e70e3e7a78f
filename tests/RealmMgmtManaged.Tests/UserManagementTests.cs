/*
 * Exercises adding, updating, listing and deleting realm users through the user-management
 * endpoint of the in-process services. The status code from addUserToCurrentRealm tells the
 * outcomes apart: 2 for a new user, 1 when nothing changed, 3 when roles changed, and 20 for each
 * failure shown. Tests also cover a replaced token, a missing realm id, an unreachable service and
 * an HTML error page.
 */
using System.Collections.Generic;
using System.Linq;
using RealmMgmtManaged.UserManagement;
using Xunit;

namespace RealmMgmtManaged.Tests
{
    public class UserManagementTests
    {
        /// <summary>
        /// Realm 42 where owner 100 holds role '1' and clerk 200 holds '5'.
        /// </summary>
        private const string Realm = "{realms:[{realmId:'42',users:[{personaId:'p-1',authId:'100',email:'owner@example.com',qbnRole:'Admin',roles:['1']},{personaId:'p-2',authId:'200',email:'clerk@example.com',roles:['5']}]}]}";

        /// <summary>
        /// Signs in as owner 100 with admin rights. Tests pass an empty realm id or token 't.1000'
        /// to reach the failure and token paths.
        /// </summary>
        private static string HostFile(string usersUrl, string realmId = "42", string token = "t.4102444800")
        {
            return "[Company]\nRealmId=" + realmId + "\n[User]\nIsAdmin=1\n[QBEnvironment]\nOII_USERMGT_SERVICE_URL=" + usersUrl
                + "\n[Identity]\nAuthId=100\nEmail=owner@example.com\nToken=" + token + "\n";
        }

        /// <summary>
        /// A user with no previous roles and the given current role ids.
        /// </summary>
        private static SybaseUserManaged User(string email, params int[] roleIds)
        {
            return new SybaseUserManaged { userEmail = email, prevSybaseRoles = new CompanyFileRole[0], currentSybaseRoles = roleIds.Select(id => new CompanyFileRole { roleId = id }).ToArray() };
        }

        [Fact]
        public void AddsAUserUpdatesItsRolesAndReportsNoChange()
        {
            using (TestServices services = new TestServices(Realm))
            using (new TestHost(HostFile(services.Url("/v1/users"))))
            {
                string personaId;
                int statusCode;
                // A new email creates a persona with status 2, and the returned id appears in the
                // directory with that email.
                Assert.True(UserManagementUtils.addUserToCurrentRealm(User("new@example.com", 5), out personaId, out statusCode));
                Assert.Equal(2, statusCode);
                string added = personaId;
                Assert.Contains(services.Services.Directory.realms[0].users, user => user.personaId == added && user.email == "new@example.com");

                // The same email and roles give status 1 and an empty persona id.
                Assert.True(UserManagementUtils.addUserToCurrentRealm(User("new@example.com", 5), out personaId, out statusCode));
                Assert.Equal(1, statusCode);
                Assert.Equal("", personaId);

                // Adding role 7 updates the existing user with status 3 and returns the persona id
                // from the first add.
                Assert.True(UserManagementUtils.addUserToCurrentRealm(User("new@example.com", 5, 7), out personaId, out statusCode));
                Assert.Equal(3, statusCode);
                Assert.Equal(added, personaId);

                // An empty email fails with 20.
                Assert.False(UserManagementUtils.addUserToCurrentRealm(User("", 5), out personaId, out statusCode));
                Assert.Equal(20, statusCode);
            }
        }

        [Fact]
        public void ListsAndRemovesTheRealmsUsers()
        {
            using (TestServices services = new TestServices(Realm))
            using (new TestHost(HostFile(services.Url("/v1/users"))))
            {
                List<RealmUsers> users;
                UserManagementUtils.getConnectedUserOfferingRolesFromRealm(out users);
                // Users come back in directory order with their role ids.
                Assert.Equal(new[] { "owner@example.com:1", "clerk@example.com:5" }, users.Select(user => user.userEmail + ":" + string.Join(",", user.userRoles)));

                Assert.True(UserManagementUtils.deleteUserFromCurrentRealm("p-2"));
                // Deleting an unknown persona returns false, and the second listing holds only the
                // owner.
                Assert.False(UserManagementUtils.deleteUserFromCurrentRealm("p-9"));
                UserManagementUtils.getConnectedUserOfferingRolesFromRealm(out users);
                Assert.Equal("p-1", users.Single().userPersonaId);
            }
        }

        [Fact]
        public void RefreshesAnExpiredSessionAndRetries()
        {
            using (TestServices services = new TestServices(Realm))
            using (TestHost host = new TestHost(HostFile(services.Url("/v1/users"), token: "t.1000")))
            {
                string personaId;
                int statusCode;
                // With token 't.1000' the add still succeeds, the host token changes and the
                // service records two requests.
                Assert.True(UserManagementUtils.addUserToCurrentRealm(User("new@example.com", 5), out personaId, out statusCode));
                Assert.Equal(2, statusCode);
                Assert.NotEqual("t.1000", host.Get("Identity", "Token"));
                Assert.Equal(2, services.Services.RequestCount);
            }
        }

        [Fact]
        public void FailsWithoutARealmOrWithoutTheService()
        {
            using (TestServices services = new TestServices(Realm))
            {
                string personaId;
                int statusCode;
                using (new TestHost(HostFile(services.Url("/v1/users"), realmId: "")))
                {
                    // Without a realm id the call fails with 20 before any request is made.
                    Assert.False(UserManagementUtils.addUserToCurrentRealm(User("new@example.com", 5), out personaId, out statusCode));
                    Assert.Equal(20, statusCode);
                    Assert.Equal(0, services.Services.RequestCount);
                }
                using (new TestHost(HostFile("http://127.0.0.1:" + TestServices.FreePort() + "/v1/users")))
                {
                    // A connection to a port with nothing listening also gives 20.
                    Assert.False(UserManagementUtils.addUserToCurrentRealm(User("new@example.com", 5), out personaId, out statusCode));
                    Assert.Equal(20, statusCode);
                }
                using (ErrorPage page = new ErrorPage(400))
                using (new TestHost(HostFile(page.Url + "v1/users")))
                {
                    // A 400 status with an HTML body gives 20 as well.
                    Assert.False(UserManagementUtils.addUserToCurrentRealm(User("new@example.com", 5), out personaId, out statusCode));
                    Assert.Equal(20, statusCode);
                }
            }
        }
    }
}
