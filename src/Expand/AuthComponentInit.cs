/*
 * Prepares the auth database at startup from an Autofac container that has already been built. It
 * resolves a logger and the IFreeSql instance, creates or updates the six auth tables, and then
 * seeds a first administrator if no authority exists yet. The seed adds one authority, one role,
 * one admin user, a role-authority link and a user-role link, all through a single DbContext, and
 * commits them with one SaveChanges. A later call finds the seeded authority and adds no data. A
 * private helper can list the model classes by namespace prefix through reflection.
 */
using Autofac;
using FreeSql;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARMENIA.BasicAuth.Core.DBModel;

namespace GARMENIA.BasicAuth.Core.Expand
{
    public class AuthComponentInit
    {
        public static void Init(IContainer container)
        {
            var logger = container.Resolve<ILogger<AuthComponentInit>>();
            logger.LogDebug("start check init table");
            IFreeSql fsql = container.Resolve<IFreeSql>();
            #region 同步类结构到数据库
            // With automatic sync off, table structure changes only through the explicit
            // SyncStructure calls below, not on an entity's first use.
            fsql.CodeFirst.IsAutoSyncStructure = false;
            fsql.CodeFirst.SyncStructure<AuthAuthority>();
            fsql.CodeFirst.SyncStructure<AuthOperation>();
            fsql.CodeFirst.SyncStructure<AuthRole>();
            fsql.CodeFirst.SyncStructure<AuthRoleAuthority>();
            fsql.CodeFirst.SyncStructure<AuthUsers>();
            fsql.CodeFirst.SyncStructure<AuthUsersRole>();
            #endregion

            logger.LogDebug("start check init data");
            #region 初始化数据
            using (var ctx = fsql.CreateDbContext())
            {
                var dbset_AuthAuthority = ctx.Set<AuthAuthority>();
                // Seeding runs only when auth_authority has no row with a positive id, so it
                // happens on a fresh database and is skipped afterwards.
                if (!( dbset_AuthAuthority.Select.Where(a=>a.AuthorityId>0)).Any())
                {
                    var dbset_AuthOperation = ctx.Set<AuthOperation>();
                    var dbset_AuthRole = ctx.Set<AuthRole>();
                    var dbset_AuthRoleAuthority = ctx.Set<AuthRoleAuthority>();
                    var dbset_AuthUsers = ctx.Set<AuthUsers>();
                    var dbset_AuthUsersRole = ctx.Set<AuthUsersRole>();
                    AuthAuthority obj_AuthAuthority = new AuthAuthority
                    {
                        AuthorityStatus = 1,
                        CreateTime = DateTime.Now,
                        AuthorityValue = "management"
                    };
                    logger.LogWarning("init AuthAuthority data");
                    dbset_AuthAuthority.Add(obj_AuthAuthority);
                    AuthRole obj_AuthRole = new AuthRole
                    {
                        CreateTime = DateTime.Now,
                        Remark = "系统自动生成",
                        RoleName = "auth管理员",
                        RoleStatus = 1
                    };
                    logger.LogWarning("init AuthRole data");
                    dbset_AuthRole.Add(obj_AuthRole);
                    AuthUsers obj_AuthUsers = new AuthUsers
                    {
                        //登录账户
                        UsersName = "admin",
                        Password = new MethodBase(null).Encryption("admin", "a123456"),
                        CreateTime = DateTime.Now,
                        UsersId = Guid.NewGuid().ToString("N")
                    };
                    logger.LogWarning("init AuthUsers data");
                    dbset_AuthUsers.Add(obj_AuthUsers);
                    // The link rows copy their ids from the authority, role and user objects added
                    // just above, so those ids must already be set when these lines run.
                    AuthRoleAuthority obj_AuthRoleAuthority = new AuthRoleAuthority
                    {
                        AuthorityId = obj_AuthAuthority.AuthorityId,
                        RoleId = obj_AuthRole.RoleId
                    };
                    logger.LogWarning("init AuthRoleAuthority data");
                    dbset_AuthRoleAuthority.Add(obj_AuthRoleAuthority);
                    AuthUsersRole obj_AuthUsersRole = new AuthUsersRole
                    {
                        RoleId = obj_AuthRole.RoleId,
                        UsersId = obj_AuthUsers.UsersId
                    };
                    logger.LogWarning("init AuthUsersRole data");
                    dbset_AuthUsersRole.Add(obj_AuthUsersRole);
                    // Writes the additions queued on this context's sets; before this call the
                    // seed exists only in the context.
                    ctx.SaveChanges();
                }
            }
            #endregion
            logger.LogDebug("check init finish");
        }

        /// <summary>
        /// 获取实体基类接上派生类
        /// </summary>
        /// <returns></returns>
        private static Type[] GetTypesByNameSpace()
        {
            var types = new List<Type>();

            var nameSpaces = new List<string>
            {
                "GARMENIA.BasicAuth.Core.DBModel"
            };
            //获取所有加载的程序集
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                foreach (var type in assembly.GetExportedTypes())
                {
                    // A type is kept when it is a class whose full name starts with a listed
                    // namespace. This is a prefix match, so classes in namespaces nested below
                    // DBModel are kept as well.
                    foreach (var nameSpace in nameSpaces)
                        if (type.FullName.StartsWith(nameSpace) && type.IsClass)
                            types.Add(type);
                }
            }
            return types.ToArray();
        }
    }
}
