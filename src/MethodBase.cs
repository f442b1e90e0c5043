/*
 * Account operations for the auth module: registering users, checking passwords with a
 * failed-attempt lock, caching the login session, writing operation logs and changing passwords.
 * Repositories, the FreeSql instance, the cache provider and the result object are set through
 * properties rather than the constructor. IP must be set for log rows to carry an address;
 * otherwise they get null. The result-returning methods all mutate and return the one
 * basicAuthResult instance. LoginFinish takes a token from its caller and stores the session under
 * the key AuthActionAttribute reads.
 */
using AngleSharp;
using EasyCaching.Core;
using FreeSql;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using GARMENIA.BasicAuth.Core.DBModel;
using GARMENIA.BasicAuth.Core.Expand;
using GARMENIA.BasicAuth.Core.Extensions;
using GARMENIA.BasicAuth.Core.Filter;
using GARMENIA.BasicAuth.Core.Model;
using GARMENIA.BasicAuth.Core.Model.AuthRequest;
using GARMENIA.Library;

namespace GARMENIA.BasicAuth.Core
{
    public class MethodBase
    {
        private string operationip;
        private readonly ILogger<MethodBase> logger;
        /// <summary>
        /// 用户
        /// </summary>
        public IBaseRepository<AuthUsers> usersRepos { get; set; }

        /// <summary>
        /// 操作日志
        /// </summary>
        public IBaseRepository<AuthOperation> operationRepos { get; set; }

        public BasicAuthResult basicAuthResult { get; set; }

        public IEasyCachingProvider _IEasyCachingProvider { get; set; }
        #region 数据库操作

        public IFreeSql freeSql { get; set; }
        #endregion
        /// <summary>
        /// Prefix of the per-username cache key for failed attempts, e.g. lock_login_admin.
        /// </summary>
        static readonly string lockloginkey = "lock_login";

        private readonly object objlock = new object();

        public MethodBase(ILogger<MethodBase> log)
        {
            logger = log;
        }
        public string IP { set { operationip = value; } }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async Task<BasicAuthResult> Register(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                return basicAuthResult.Fail("参数异常");
            }
            if (usersRepos.Select.Where(a => a.UsersName == username).Any())
            {
                return basicAuthResult.Fail("用户已存在");
            }

            var nowtime = DateTime.Now;
            // The stored password is the hash from Encryption over both name and password, so the
            // same password gives different hashes for different users.
            AuthUsers authUsers = new AuthUsers
            {
                CreateTime = nowtime,
                Password = Encryption(username, password),
                UsersName = username,
                UsersId = Guid.NewGuid().ToString("N")
            };
            await usersRepos.InsertAsync(authUsers);
            await CreateOperation("注册", authUsers.UsersId, "", operationip);
            return basicAuthResult.Success().Result(authUsers);
        }


        /// <summary>
        /// 验证登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public async Task<BasicAuthResult> VerPassword(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                return basicAuthResult.Fail("参数异常");
            }

            // An unknown user gets the same message as a wrong password and leaves the lock
            // counter untouched.
            var user = await usersRepos.Select.Where(a => a.UsersName == username).FirstAsync();
            if (user == null)
            {
                return basicAuthResult.Fail("用户名或密码错误");
            }
            string key = lockloginkey + "_" + username;
            // A missing cache entry becomes a fresh model with zero errors and no lock, so a lock
            // lasts only as long as its cache entry.
            var loginLockModel = (await _IEasyCachingProvider.GetAsync<LoginLockModel>(key)).Value ?? new LoginLockModel();
            if (loginLockModel.IsLock)
            {
                return basicAuthResult.Fail("用户登录失败次数过多，被锁定");
            }
            if (Encryption(username, password).Equals(user.Password))
            {
                // On success the counter is cleared both in the cache and in the user row.
                await _IEasyCachingProvider.RemoveAsync(key);
                await SaveLoginLock(user, new LoginLockModel());
                return basicAuthResult.Success().Result(user);
            }
            else
            {
                logger.LogInformation("登录失败 {@UserName}", username);
                await CreateOperation("登录失败", user.UsersId, "", operationip);

                // With LoginError 5, the second failure makes the count 2 and reports 3 remaining.
                // The fifth makes it 5, sets IsLock, and the message reports the lock.
                loginLockModel.LoginErrorCount++;
                if (loginLockModel.LoginErrorCount >= AuthHandlingExtensions._authConfig.LoginError)
                {
                    logger.LogInformation("账户锁定 {@UserName}", username);
                    await CreateOperation("登录锁定", user.UsersId, "", operationip);
                    loginLockModel.IsLock = true;
                }
                // Each failure rewrites the entry with a fresh one-hour expiry, so the count and
                // any lock reset an hour after the last recorded failure.
                await _IEasyCachingProvider.SetAsync(key, loginLockModel, TimeSpan.FromHours(1));
                await SaveLoginLock(user, loginLockModel);

                return basicAuthResult.Fail(loginLockModel.IsLock ? "用户名或密码错误 账户锁定1小时" : $"用户名或密码错误 剩余登录次数{AuthHandlingExtensions._authConfig.LoginError - loginLockModel.LoginErrorCount}");
            }

        }
        /// <summary>
        /// 用户表的登录错误次数与锁定状态与缓存的LoginLockModel保持一致
        /// </summary>
        private async Task SaveLoginLock(AuthUsers user, LoginLockModel loginLockModel)
        {
            user.LoginErrorCount = loginLockModel.LoginErrorCount;
            user.LoginLocked = loginLockModel.IsLock;
            await usersRepos.UpdateAsync(user);
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="uname"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public string Encryption(string uname, string pwd)
        {
            // Hashes the name, a fixed string and the password joined together with the library's
            // MD5 helper. Login and password change both compare against this form, so changing it
            // invalidates every stored password.
            return CodeCommon.GetMD5WithString(uname + "<password-salt>" + pwd);
        }

        public async Task LoginFinish(string token, AuthUsers authUsers, Dictionary<string, object> dic = null)
        {
            // Collects the permission values reachable through user-role and role-authority links;
            // a value granted by two roles appears twice.
            var data = freeSql.Select<AuthUsersRole, AuthRoleAuthority, AuthAuthority>()
                                .InnerJoin((a, b, c) => a.RoleId == b.RoleId)
                                .InnerJoin((a, b, c) => b.AuthorityId == c.AuthorityId)
                                .Where((a, b, c) => a.UsersId == authUsers.UsersId)
                                .ToList((a, b, c) => c.AuthorityValue);
            await CreateOperation("登录完成", authUsers.UsersId, "", operationip);
            // The session record is cached for LoginEffectiveTimeSpan under the prefix plus the
            // token; AuthActionAttribute checks authoritys in this record.
            await _IEasyCachingProvider.SetAsync(StaticConfig.authKey + token, new AuthLoginUser() { authoritys = data, UsersId = authUsers.UsersId, OtherData = dic }, AuthHandlingExtensions._authConfig.LoginEffectiveTimeSpan);
        }

        public async Task CreateOperation(string operationName, string usersId, string operationDesc, string ip = null)
        {
            await operationRepos.InsertAsync(new AuthOperation()
            {
                Ip = ip,
                CreateTime = DateTime.Now,
                OperationName = operationName,
                UsersId = usersId,
                OperationDesc = operationDesc,
                OperationId = Guid.NewGuid().ToString("N")
            });
        }

        public async Task<BasicAuthResult> UpdPwd(string usersId, string spwd, string npwd)
        {
            if (usersId.IsNullOrWhiteSpace() || spwd.IsNullOrWhiteSpace() || npwd.IsNullOrWhiteSpace())
            {
                return basicAuthResult.Fail("参数异常");
            }
            var user = await usersRepos.Where(a => a.UsersId == usersId).ToOneAsync();
            if (user == null)
            {
                return basicAuthResult.Fail("用户不存在");
            }
            // The old password is hashed with the user name from the stored row, not one supplied
            // by the caller, before the new hash replaces it.
            if (!Encryption(user.UsersName, spwd).Equals(user.Password))
            {
                return basicAuthResult.Fail("原密码错误");
            }
            user.Password = Encryption(user.UsersName, npwd);
            await usersRepos.UpdateAsync(user);

            return basicAuthResult.Success();
        }
    }
}
