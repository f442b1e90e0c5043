/*
 * Integration tests that run the example host through WebApplicationFactory and call the auth
 * endpoints over HTTP; a few resolve services straight from the host's Autofac root instead. All
 * tests in the class share one factory, and so one in-memory database. Each test therefore works
 * under its own user and role names and finds rows by filter rather than assuming totals. Answers
 * are JSON with status, message and results; the asserts treat 1 as success, -1 as a refused login
 * and 100 as rejected input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Autofac.Extras.DynamicProxy;
using FreeSql;
using GARMENIA.BasicAuth.Core;
using GARMENIA.BasicAuth.Core.AttributeExt;
using GARMENIA.BasicAuth.Core.DBModel;
using GARMENIA.BasicAuth.Core.Interceptor;
using GARMENIA.BasicAuth.Core.Filters;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GARMENIA.BasicAuth.Tests
{
    /// <summary>
    /// Each job through the example host, over HTTP, with the token in the "token" header.
    /// </summary>
    public class AuthTests : IClassFixture<WebApplicationFactory<Program>>
    {
        readonly WebApplicationFactory<Program> factory;
        readonly HttpClient client;

        public AuthTests(WebApplicationFactory<Program> factory)
        {
            this.factory = factory;
            client = factory.CreateClient();
            // GetClientUserIp reads this header; the test server leaves the connection's address empty.
            client.DefaultRequestHeaders.Add("X-Forwarded-For", "127.0.0.1");
        }

        #region helpers

        /// <summary>
        /// Returns the raw response without checking its status, for tests that expect 401, 403 or
        /// response headers; the body goes as JSON and the token header is added only when one is
        /// given.
        /// </summary>
        async Task<HttpResponseMessage> Send(HttpMethod method, string url, object body = null, string token = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null) request.Content = JsonContent.Create(body);
            if (token != null) request.Headers.Add("token", token);
            return await client.SendAsync(request);
        }

        /// <summary>
        /// Asserts HTTP 200, so every use of Call expects the outcome, success or not, in the JSON
        /// status and message rather than in the HTTP code.
        /// </summary>
        async Task<JsonElement> Call(HttpMethod method, string url, object body = null, string token = null)
        {
            var response = await Send(method, url, body, token);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        Task<JsonElement> Login(string u, string p) => Call(HttpMethod.Post, "api/Auth/Login", new { u, p });

        /// <summary>
        /// The token is in results.t of the login answer.
        /// </summary>
        async Task<string> Token(string u, string p) => (await Login(u, p)).GetProperty("results").GetProperty("t").GetString();

        /// <summary>
        /// Register answers with the new user's id as results, a 32-character string.
        /// </summary>
        async Task<string> Register(string u, string p) => (await Call(HttpMethod.Post, "api/Auth/Register", new { u, p })).GetProperty("results").GetString();

        Task<string> Admin() => Token("admin", "a123456");

        /// <summary>
        /// Reads a whole table straight from the IFreeSql singleton, bypassing HTTP and the token
        /// check.
        /// </summary>
        static List<T> Rows<T>(IServiceProvider services) where T : class
        {
            return services.GetRequiredService<IFreeSql>().CreateDbContext().Set<T>().Select.ToListAsync().Result;
        }

        static int[] Ints(JsonElement array) => array.EnumerateArray().Select(a => a.GetInt32()).ToArray();

        /// <summary>
        /// Returns only the first match on the first page of 20, so callers pass a filter that
        /// picks out a single row.
        /// </summary>
        async Task<JsonElement> Find(string action, string filter, string token)
        {
            var results = (await Call(HttpMethod.Get, $"api/Auth/{action}?index=1&size=20&filter={Uri.EscapeDataString(filter)}", null, token)).GetProperty("results");
            return results.GetProperty("list")[0];
        }

        #endregion

        #region login and register

        [Fact]
        public async Task Login_GivesTokenThatListsSeededRole()
        {
            var login = await Login("admin", "a123456");
            Assert.Equal(1, login.GetProperty("status").GetInt32());
            var token = login.GetProperty("results").GetProperty("t").GetString();
            // A token is 32 characters long.
            Assert.Equal(32, token.Length);

            var roles = await Call(HttpMethod.Get, "api/Auth/GetAllRoles", null, token);
            Assert.Equal(1, roles.GetProperty("status").GetInt32());
            Assert.Contains(roles.GetProperty("results").EnumerateArray(), a => a.GetProperty("roleName").GetString() == "auth管理员");
        }

        [Fact]
        public async Task Login_RejectsEmptyNameAndLocksAfterWrongPasswords_AndLogsEachStep()
        {
            // An empty name is refused with status 100 before any password check.
            Assert.Equal(100, (await Login("", "x")).GetProperty("status").GetInt32());

            var id = await Register("lockme", "right");
            // A successful login first, so the log also holds a 登录完成 row for this user.
            await Token("lockme", "right");
            var wrong = await Login("lockme", "wrong");
            Assert.Equal(-1, wrong.GetProperty("status").GetInt32());
            // After one wrong password the message reports 4 logins left, so the account allows
            // five wrong passwords in all.
            Assert.Contains("剩余登录次数4", wrong.GetProperty("message").GetString());
            // Four more wrong passwords make five, and the fifth answer reports the lock.
            for (var i = 0; i < 4; i++) wrong = await Login("lockme", "wrong");
            Assert.Contains("锁定", wrong.GetProperty("message").GetString());
            // While locked, even the right password is refused with -1.
            var right = await Login("lockme", "right");
            Assert.Equal(-1, right.GetProperty("status").GetInt32());
            Assert.Contains("锁定", right.GetProperty("message").GetString());

            var names = Rows<AuthOperation>(factory.Services).Where(a => a.UsersId == id).Select(a => a.OperationName).ToList();
            // Distinct keeps first-seen order, so this also checks the order of first appearance.
            // The count below shows that the locked attempt with the right password adds no 登录失败
            // row.
            Assert.Equal(new[] { "注册", "登录完成", "登录失败", "登录锁定" }, names.Distinct());
            Assert.Equal(5, names.Count(a => a == "登录失败"));
        }

        [Fact]
        public async Task Register_GivesIdThatLogsIn_AndRefusesTakenName()
        {
            var id = await Register("newuser", "pw");
            Assert.Equal(32, id.Length);
            Assert.Equal(1, (await Login("newuser", "pw")).GetProperty("status").GetInt32());

            var again = await Call(HttpMethod.Post, "api/Auth/Register", new { u = "newuser", p = "other" });
            // A taken name still comes back with HTTP 200, with the reason in message.
            Assert.Equal("用户已存在", again.GetProperty("message").GetString());
        }

        #endregion

        #region authority filter

        [Fact]
        public async Task AuthorityFilter_RefusesMissingUnknownAndUnauthorisedTokens()
        {
            var none = await Send(HttpMethod.Get, "api/Auth/GetAllAuthoritys");
            Assert.Equal(HttpStatusCode.Unauthorized, none.StatusCode);
            // With no token the filter answers 401 and names the reason in the yfjkauth header.
            Assert.Equal("not exists token", none.Headers.GetValues("yfjkauth").Single());

            // A well-formed token that was never issued gets the same "token expired" answer as an
            // expired one.
            var unknown = await Send(HttpMethod.Get, "api/Auth/GetAllAuthoritys", null, "0123456789abcdef0123456789abcdef");
            Assert.Equal(HttpStatusCode.Unauthorized, unknown.StatusCode);
            Assert.Equal("token expired", unknown.Headers.GetValues("yfjkauth").Single());

            await Register("plain", "pw");
            // A valid token whose roles lack the needed authority gives 403 rather than 401.
            var denied = await Send(HttpMethod.Get, "api/Auth/GetAllAuthoritys", null, await Token("plain", "pw"));
            Assert.Equal(HttpStatusCode.Forbidden, denied.StatusCode);
            Assert.Equal("Permission denied", denied.Headers.GetValues("yfjkauth").Single());

            var admin = await Call(HttpMethod.Get, "api/Auth/GetAllAuthoritys", null, await Admin());
            // The seeded admin holds the authority whose value is "management", which the previous
            // user lacks.
            Assert.Contains(admin.GetProperty("results").EnumerateArray(), a => a.GetProperty("authorityValue").GetString() == "management");
        }

        #endregion

        #region users

        [Fact]
        public async Task GetUsers_PagesFiltersAndCountsAllMatches()
        {
            var token = await Admin();
            foreach (var name in new[] { "page1", "page2", "page3" }) await Register(name, "pw");

            // Filter " page " still matches page1 to page3, so surrounding spaces are ignored.
            // Page 2 of size 2 skips two rows and leaves only page3, while total counts all 3
            // matches and not just this page.
            var second = (await Call(HttpMethod.Get, "api/Auth/GetUsers?index=2&size=2&filter= page ", null, token)).GetProperty("results");
            Assert.Equal(3, second.GetProperty("total").GetInt64());
            Assert.Equal("page3", second.GetProperty("list").EnumerateArray().Single().GetProperty("username").GetString());

            var admin = await Find("GetUsers", "admin", token);
            // The seeded admin user holds role 1 only.
            Assert.Equal(new[] { 1 }, Ints(admin.GetProperty("roles")));

            // A page index of 0 is rejected with status 100.
            Assert.Equal(100, (await Call(HttpMethod.Get, "api/Auth/GetUsers?index=0&size=2", null, token)).GetProperty("status").GetInt32());
        }

        [Fact]
        public async Task PutUsersRole_KeepsSharedRolesRemovesOthersAndAddsNew()
        {
            var token = await Admin();
            var id = await Register("roleuser", "pw");
            foreach (var name in new[] { "ua", "ub", "uc" }) await Call(HttpMethod.Post, "api/Auth/AddRole", new { RoleName = name }, token);
            var ids = new List<int>();
            // GetRoles items use lower-case keys such as roleid, unlike the camelCase roleId of
            // GetAllRoles.
            foreach (var name in new[] { "ua", "ub", "uc" }) ids.Add((await Find("GetRoles", name, token)).GetProperty("roleid").GetInt32());
            Func<List<AuthUsersRole>> links = () => Rows<AuthUsersRole>(factory.Services).Where(a => a.UsersId == id).ToList();

            await Call(HttpMethod.Put, "api/Auth/PutUsersRole", new { UsersId = id, RoleIds = new[] { ids[0], ids[1] } }, token);
            // After the first put of roles a and b, this remembers the id of b's link row.
            var kept = links().Single(a => a.RoleId == ids[1]).AuthUsersRoleId;
            // Putting b and c removes a's link, adds c's, and keeps b's link row under its old id
            // instead of recreating it.
            var put = await Call(HttpMethod.Put, "api/Auth/PutUsersRole", new { UsersId = id, RoleIds = new[] { ids[1], ids[2] } }, token);
            Assert.Equal(1, put.GetProperty("status").GetInt32());
            Assert.Equal(new[] { ids[1], ids[2] }, links().Select(a => a.RoleId.Value).OrderBy(a => a).ToArray());
            Assert.Equal(kept, links().Single(a => a.RoleId == ids[1]).AuthUsersRoleId);
            Assert.Equal(new[] { ids[1], ids[2] }, Ints((await Find("GetUsers", "roleuser", token)).GetProperty("roles")).OrderBy(a => a));

            // An empty list removes every role of the user.
            await Call(HttpMethod.Put, "api/Auth/PutUsersRole", new { UsersId = id, RoleIds = new int[0] }, token);
            Assert.Empty(links());

            // Leaving RoleIds out altogether is rejected with 100, unlike the empty list above.
            var missing = await Call(HttpMethod.Put, "api/Auth/PutUsersRole", new { UsersId = id }, token);
            Assert.Equal(100, missing.GetProperty("status").GetInt32());
        }

        [Fact]
        public async Task UpdPwd_ChangesPasswordOnlyWithRightOldOne()
        {
            var id = await Register("pwduser", "old");
            // UpdPwd is called on MethodBase resolved from a child scope of the host's root, with
            // no HTTP request or token.
            using (var scope = factory.Services.GetAutofacRoot().BeginLifetimeScope())
            {
                var methodBase = scope.Resolve<MethodBase>();
                // For an existing user a wrong old password is refused; an unknown id gets its own
                // message.
                Assert.Equal("原密码错误", (await methodBase.UpdPwd(id, "bad", "new")).message);
                Assert.Equal("用户不存在", (await methodBase.UpdPwd("nobody", "old", "new")).message);
                Assert.True((await methodBase.UpdPwd(id, "old", "new")).success);
            }
            // After the change only the new password logs in.
            Assert.Equal(1, (await Login("pwduser", "new")).GetProperty("status").GetInt32());
            Assert.Equal(-1, (await Login("pwduser", "old")).GetProperty("status").GetInt32());
        }

        #endregion

        #region roles and authorities

        [Fact]
        public async Task Roles_AddUpdateAndList()
        {
            var token = await Admin();
            var add = await Call(HttpMethod.Post, "api/Auth/AddRole", new { RoleName = "editor", Remark = "r" }, token);
            Assert.Equal(1, add.GetProperty("status").GetInt32());
            Assert.Equal("角色已存在", (await Call(HttpMethod.Post, "api/Auth/AddRole", new { RoleName = "editor" }, token)).GetProperty("message").GetString());
            var role = await Find("GetRoles", "editor", token);
            // A new role starts with rolestatus 1.
            Assert.Equal(1, role.GetProperty("rolestatus").GetInt32());
            var id = role.GetProperty("roleid").GetInt32();

            // Setting RoleStatus to 0 keeps the role in GetRoles but drops it from GetAllRoles, as
            // checked below.
            var update = await Call(HttpMethod.Put, "api/Auth/UpdateRole", new { RoleId = id, RoleName = "editor2", Remark = "r2", RoleStatus = 0 }, token);
            Assert.Equal(1, update.GetProperty("status").GetInt32());
            role = await Find("GetRoles", "editor2", token);
            Assert.Equal("r2", role.GetProperty("remark").GetString());
            Assert.Equal(0, role.GetProperty("rolestatus").GetInt32());
            var all = (await Call(HttpMethod.Get, "api/Auth/GetAllRoles", null, token)).GetProperty("results");
            Assert.DoesNotContain(all.EnumerateArray(), a => a.GetProperty("roleId").GetInt32() == id);

            // An unknown role id gives status 100, and renaming a role to a name that another role
            // already has gives 角色已存在.
            Assert.Equal(100, (await Call(HttpMethod.Put, "api/Auth/UpdateRole", new { RoleId = 9999, RoleName = "ghost" }, token)).GetProperty("status").GetInt32());
            Assert.Equal("角色已存在", (await Call(HttpMethod.Put, "api/Auth/UpdateRole", new { RoleId = id, RoleName = "auth管理员" }, token)).GetProperty("message").GetString());

            // The seeded admin role holds authority 1.
            Assert.Equal(new[] { 1 }, Ints((await Find("GetRoles", "auth管理员", token)).GetProperty("authoritys")));
        }

        [Fact]
        public async Task Authorities_AddUpdateAndList()
        {
            var token = await Admin();
            var add = await Call(HttpMethod.Post, "api/Auth/AddAuthority", new { AuthorityValue = "report" }, token);
            Assert.Equal(1, add.GetProperty("status").GetInt32());
            Assert.Equal("权限已存在", (await Call(HttpMethod.Post, "api/Auth/AddAuthority", new { AuthorityValue = "report" }, token)).GetProperty("message").GetString());
            var authority = await Find("GetAuthoritys", "report", token);
            Assert.Equal(1, authority.GetProperty("authoritystatus").GetInt32());
            var id = authority.GetProperty("authorityid").GetInt32();

            // Authorities behave like roles here: status 0 keeps the entry in GetAuthoritys but
            // hides it from GetAllAuthoritys.
            var update = await Call(HttpMethod.Put, "api/Auth/UpdateAuthority", new { AuthorityId = id, AuthorityValue = "report2", AuthorityStatus = 0 }, token);
            Assert.Equal(1, update.GetProperty("status").GetInt32());
            Assert.Equal(0, (await Find("GetAuthoritys", "report2", token)).GetProperty("authoritystatus").GetInt32());
            var all = (await Call(HttpMethod.Get, "api/Auth/GetAllAuthoritys", null, token)).GetProperty("results");
            Assert.DoesNotContain(all.EnumerateArray(), a => a.GetProperty("authorityId").GetInt32() == id);

            Assert.Equal(100, (await Call(HttpMethod.Put, "api/Auth/UpdateAuthority", new { AuthorityId = 9999, AuthorityValue = "ghost" }, token)).GetProperty("status").GetInt32());
            Assert.Equal("权限已存在", (await Call(HttpMethod.Put, "api/Auth/UpdateAuthority", new { AuthorityId = id, AuthorityValue = "management" }, token)).GetProperty("message").GetString());
        }

        [Fact]
        public async Task PutRoleAuthority_ReachesTheNextLogin()
        {
            var token = await Admin();
            var user = await Register("reader", "pw");
            await Call(HttpMethod.Post, "api/Auth/AddRole", new { RoleName = "readers" }, token);
            await Call(HttpMethod.Post, "api/Auth/AddAuthority", new { AuthorityValue = "123" }, token);
            var role = (await Find("GetRoles", "readers", token)).GetProperty("roleid").GetInt32();
            var authority = (await Find("GetAuthoritys", "123", token)).GetProperty("authorityid").GetInt32();
            await Call(HttpMethod.Put, "api/Auth/PutUsersRole", new { UsersId = user, RoleIds = new[] { role } }, token);
            // Before the role has any authority, the reader's token is refused on authapi/Auth/Get
            // with 403.
            Assert.Equal(HttpStatusCode.Forbidden, (await Send(HttpMethod.Get, "authapi/Auth/Get", null, await Token("reader", "pw"))).StatusCode);

            var put = await Call(HttpMethod.Put, "api/Auth/PutRoleAuthority", new { RoleId = role, AuthorityIds = new[] { authority } }, token);
            Assert.Equal(1, put.GetProperty("status").GetInt32());
            Assert.Equal(new[] { authority }, Ints((await Find("GetRoles", "readers", token)).GetProperty("authoritys")));
            // A fresh login is taken after PutRoleAuthority, as the test's name expects the new
            // authority from the next login.
            var again = await Token("reader", "pw");
            // With authority "123" the endpoint answers, and its body is the text 123.
            Assert.Equal("123", await (await Send(HttpMethod.Get, "authapi/Auth/Get", null, again)).Content.ReadAsStringAsync());
            // The reader's authorities do not include management, so the admin endpoints stay
            // forbidden.
            Assert.Equal(HttpStatusCode.Forbidden, (await Send(HttpMethod.Get, "api/Auth/GetAllRoles", null, again)).StatusCode);
        }

        [Fact]
        public async Task XssFilter_StripsScriptFromRoleName()
        {
            var token = await Admin();
            await Call(HttpMethod.Post, "api/Auth/AddRole", new { RoleName = "safe<script>alert(1)</script>" }, token);
            // The stored name keeps only "safe": the script element is removed together with its
            // content.
            Assert.Equal("safe", (await Find("GetRoles", "safe", token)).GetProperty("rolename").GetString());

            var model = new Named { Name = "a<script>x</script>" };
            var descriptor = new ActionDescriptor { Parameters = new List<ParameterDescriptor> { new ParameterDescriptor { Name = "m", ParameterType = typeof(Named), BindingInfo = new BindingInfo { BindingSource = BindingSource.Body } } } };
            // The filter is run by hand on a body parameter named "m", with the same key in the
            // action arguments and no controller.
            new XSSFieldFilterAttribute().OnActionExecuting(new ActionExecutingContext(new ActionContext(new DefaultHttpContext(), new RouteData(), descriptor), new List<IFilterMetadata>(), new Dictionary<string, object> { ["m"] = model }, null));
            Assert.Equal("a", model.Name);
        }

        /// <summary>
        /// Upper has only a getter, so the filter meets a property it cannot write; the direct call
        /// above must not throw on it.
        /// </summary>
        public class Named
        {
            public string Name { get; set; }
            public string Upper => Name.ToUpper();
        }

        #endregion

        #region transaction

        /// <summary>
        /// The methods are virtual so that the class proxy can run them through the interceptor,
        /// and roleRepos is filled by PropertiesAutowired.
        /// </summary>
        public class RoleWriter
        {
            public IBaseRepository<AuthRole> roleRepos { get; set; }

            [Transaction]
            public virtual async Task Add(string name, bool fail)
            {
                await roleRepos.InsertAsync(new AuthRole { RoleName = name, RoleStatus = 1 });
                if (fail) throw new InvalidOperationException(name);
            }

            [Transaction]
            public virtual void Check(string name) => throw new InvalidOperationException(name);
        }

        [Fact]
        public async Task Transaction_UndoesWritesOfAThrowingMethodOnly()
        {
            // RoleWriter is registered only in this child scope, intercepted by
            // TransactionInterceptor from the host's container.
            using (var scope = factory.Services.GetAutofacRoot().BeginLifetimeScope(b =>
                b.RegisterType<RoleWriter>().EnableClassInterceptors().InterceptedBy(typeof(TransactionInterceptor)).PropertiesAutowired()))
            {
                var writer = scope.Resolve<RoleWriter>();
                // The insert done before the exception in this async method must be undone.
                await Assert.ThrowsAsync<InvalidOperationException>(() => writer.Add("undone", true));
                await writer.Add("kept", false);
                // A synchronous method that throws must pass its exception straight through the
                // interceptor.
                Assert.Throws<InvalidOperationException>(() => writer.Check("sync"));
            }
            // Reads the table after the scope is disposed: only the row of the method that
            // returned normally remains.
            var names = Rows<AuthRole>(factory.Services).Select(a => a.RoleName).ToList();
            Assert.DoesNotContain("undone", names);
            Assert.Contains("kept", names);
        }

        #endregion

        #region middleware, page and the other AuthController

        [Fact]
        public async Task Options_AnsweredBeforeAnyController()
        {
            // No token is sent, yet the answer is 204 with the Origin echoed back, not a 401 from
            // the auth check.
            var request = new HttpRequestMessage(HttpMethod.Options, "api/Auth/GetAllRoles");
            request.Headers.Add("Origin", "http://example.test");
            var response = await client.SendAsync(request);
            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            Assert.Equal("http://example.test", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
        }

        [Fact]
        public async Task AdminPage_ServedAtAuth()
        {
            // "auth" serves the embedded HTML admin page.
            var page = await client.GetAsync("auth");
            Assert.Equal("text/html", page.Content.Headers.ContentType.MediaType);
            Assert.Contains("<form id=\"login\">", await page.Content.ReadAsStringAsync());
            // An unknown file under auth gives 404.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("auth/none.js")).StatusCode);
        }

        [Fact]
        public async Task OtherAuthController_LoginAndUsersWithLoginErrors()
        {
            await Register("other", "pw");
            // The authapi controller answers without a token, and its login gives u and token
            // fields instead of t.
            var login = (await Call(HttpMethod.Post, "authapi/Auth/Login", new { u = "other", p = "pw" })).GetProperty("results");
            Assert.Equal("other", login.GetProperty("u").GetString());
            Assert.Equal(32, login.GetProperty("token").GetString().Length);

            // One wrong password is counted in loginErrorCount without locking the user.
            await Call(HttpMethod.Post, "authapi/Auth/Login", new { u = "other", p = "bad" });
            var users = (await Call(HttpMethod.Get, "authapi/Auth/GetUsers?index=1&size=10&filter=other")).GetProperty("results");
            Assert.Equal(1, users.GetProperty("total").GetInt64());
            var user = users.GetProperty("data")[0];
            Assert.Equal(1, user.GetProperty("loginErrorCount").GetInt32());
            Assert.False(user.GetProperty("loginLocked").GetBoolean());

            // This controller also rejects unknown role and authority ids with status 100.
            Assert.Equal(100, (await Call(HttpMethod.Put, "authapi/Auth/UpdateRole", new { RoleId = 9999, RoleName = "ghost" })).GetProperty("status").GetInt32());
            Assert.Equal(100, (await Call(HttpMethod.Put, "authapi/Auth/UpdateAuthority", new { AuthorityId = 9999, AuthorityValue = "ghost" })).GetProperty("status").GetInt32());
        }

        #endregion
    }
}
