/*
 * An ASP.NET Core API controller for sign-in, registration and admin upkeep of users, roles and
 * authorities, stored through FreeSql repositories. Login and Register first check the request,
 * put the client IP on an injected MethodBase, and leave password checking and user creation to
 * it. The paged list actions share one pattern: reject a bad page, add an optional substring
 * filter, then return the total count with projected rows. The two PutXxx actions bring a link
 * table in line with a requested id list. Repositories and baseResponse are public settable
 * properties that no action here assigns, so they must be set before any action runs.
 */
using FreeSql;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;
using GARMENIA.BasicAuth.Core;
using GARMENIA.BasicAuth.Core.AttributeExt;
using GARMENIA.BasicAuth.Core.DBModel;
using GARMENIA.BasicAuth.Core.Expand;
using GARMENIA.BasicAuth.Core.Extensions;
using GARMENIA.BasicAuth.Core.Fileter;
using GARMENIA.BasicAuth.Core.Model;
using GARMENIA.BasicAuth.Core.Model.AuthRequest;

namespace GARMENIA.BasicAuth.Coreh.Controllers
{
    /// <summary>
    ///<para>证内容</para>
    /// </summary>
    [ApiController]
    [Route("authapi/[controller]/[action]")]
    public class AuthController : ControllerBase
    {
        public MethodBase methodBase { get; set; }
        /// <summary>
        /// The shared response builder that every action returns through, for success, failure and
        /// numeric codes alike.
        /// </summary>
        public BaseResponse baseResponse { get; set; }
        public Microsoft.Extensions.Logging.ILogger<AuthController> logger { get; set; }
        public BaseRepository<AuthUsersRole> usersroleRepos { get; set; }

        public BaseRepository<AuthUsers> usersRepos { get; set; }

        public BaseRepository<AuthRole> roleRepos { get; set; }

        public BaseRepository<AuthAuthority> authorityRepos { get; set; }

        public BaseRepository<AuthRoleAuthority> roleauthorityRepos { get; set; }

        /// <summary>
        /// TypeFilter builds AuthActionAttribute for this action and passes "123" to its
        /// constructor. The action itself just returns a constant string.
        /// </summary>
        [TypeFilter(typeof(AuthActionAttribute), Arguments = new object[] { "123" })]
        [HttpGet]
        public object Get([FromServices] IFreeSql freeSql)
        {
            return "123";
        }
        [HttpPost]
        public async Task<BaseResponse> Login([FromBody] LoginRequest loginRequest, [FromServices] MethodBase methodBase)
        {
            // A missing body, user name or password returns code 100 before any database or
            // MethodBase work.
            if (loginRequest == null || string.IsNullOrEmpty(loginRequest.u) || string.IsNullOrEmpty(loginRequest.p))
            {
                return baseResponse.Return(100);
            }
            // The IP is stored on the same MethodBase instance that VerPassword and LoginFinish
            // then run on.
            methodBase.IP = Request.HttpContext.GetClientUserIp();
            var result = await methodBase.VerPassword(loginRequest.u, loginRequest.p);
            if (result.success)
            {
                // "N" formats the GUID as 32 hex digits with no hyphens. The same token goes to
                // LoginFinish with the user and back to the client.
                string token = Guid.NewGuid().ToString("N");
                // The `as` cast passes null to LoginFinish if the verified result is not an
                // AuthUsers.
                await methodBase.LoginFinish(token, result.result as AuthUsers);
                return baseResponse.Success.Result(new { U = loginRequest.u, Token = token });
            }

            // On failure, the message produced by VerPassword is sent to the client unchanged.
            return baseResponse.Fail(result.message);
        }

        [HttpPost]
        public async Task<BaseResponse> Register([FromBody] LoginRequest loginRequest, [FromServices] MethodBase methodBase)
        {
            if (loginRequest == null || string.IsNullOrEmpty(loginRequest.u) || string.IsNullOrEmpty(loginRequest.p))
            {
                return baseResponse.Return(100);
            }
            methodBase.IP = Request.HttpContext.GetClientUserIp();
            var result = await methodBase.Register(loginRequest.u, loginRequest.p);
            if (result.success)
            {
                // On success this depends on result.result being an AuthUsers, and only the new
                // user's id goes back to the client.
                return baseResponse.Success.Result((result.result as AuthUsers).UsersId);
            }
            return baseResponse.Fail(result.message);
        }
        [HttpGet]
        public async Task<BaseResponse> GetUsers(int index, int size, string filter)
        {
            // FreeSql's Page is 1-based, so index 3 with size 20 returns rows 41 to 60. Zero or
            // negative values get code 100.
            if (index <= 0 || size <= 0)
            {
                return baseResponse.Return(100);
            }
            var sec = usersRepos.Select;
            if (!filter.IsNullOrWhiteSpace())
            {
                filter = filter.Trim();
                // A filter that is null or only whitespace adds no condition. Otherwise the
                // trimmed text is matched as a substring of UsersName.
                sec = sec.Where(a => a.UsersName.Contains(filter));
            }
            long total = 0;
            // Count(out total) counts every matching row, not just this page. IncludeMany loads
            // each user's role links, which are needed for RoleIds below.
            var data = await sec.Page(index, size).IncludeMany(a => a.AuthUsersRoles).Count(out total).ToListAsync();

            // Each user's role links become a plain list of role ids, so the client never receives
            // the link entities.
            return baseResponse.Success.Result(new
            {
                Total = total,
                Data = data.Select(x => new
                {
                    UserName = x.UsersName,
                    UsersId = x.UsersId,
                    x.LoginErrorCount,
                    x.LoginLocked,
                    x.CreateTime,
                    RoleIds = x.AuthUsersRoles?.Select(a => a.RoleId).ToList()
                }).ToList()
            });
        }

        [Transaction]
        [HttpPut]
        public async virtual Task<BaseResponse> PutUsersRole( [FromServices] IFreeSql fsql, UsersRoleRequest usersRoleRequests)
        {
            // A null RoleIds list is rejected, but an empty list is accepted and removes all of
            // the user's roles.
            if (usersRoleRequests == null || usersRoleRequests.UsersId.IsNullOrWhiteSpace() || usersRoleRequests.RoleIds == null)
            {
                return baseResponse.ParameterAbnormal;
            }

            // The user's current links are loaded once, and both the delete and the insert compare
            // against this snapshot.
            var data = await usersroleRepos.Select.Where(a => a.UsersId == usersRoleRequests.UsersId).ToListAsync();
            // Links whose role is missing from the request are deleted, and links present on both
            // sides stay as they are. With existing roles {1,2,3} and requested {2,4}, roles 1 and
            // 3 are deleted here.
            usersroleRepos.Delete(data.Where(a => !usersRoleRequests.RoleIds.Exists(b => a.RoleId == b)).ToList());
            // Only requested roles that have no link yet are inserted, so in the {1,2,3} to {2,4}
            // example the only new row is role 4.
            usersroleRepos.Insert(usersRoleRequests.RoleIds.Where(a => !data.Exists(b => b.RoleId == a)).Select(a => new AuthUsersRole
            {
                RoleId = a,
                UsersId = usersRoleRequests.UsersId
            }).ToList());
            return baseResponse.Success;
        }

        [HttpGet]
        public async Task<BaseResponse> GetRoles(int index, int size, string filter)
        {
            if (index <= 0 || size <= 0)
            {
                return baseResponse.Return(100);
            }
            var sec = roleRepos.Select;
            if (!filter.IsNullOrWhiteSpace())
            {
                filter = filter.Trim();
                sec = sec.Where(a => a.RoleName.Contains(filter));
            }
            long total = 0;
            var data = await sec.Page(index, size).IncludeMany(a => a.AuthRoleAuthoritys).Count(out total).ToListAsync();

            return baseResponse.Success.Result(new
            {
                Total = total,
                Data = data.Select(x => new
                {
                    x.Remark,
                    x.RoleName,
                    x.RoleStatus,
                    x.CreateTime,
                    x.RoleId,
                    AuthorityIds = x.AuthRoleAuthoritys?.Select(a => a.AuthorityId).ToList()
                }).ToList()
            });
        }

        [HttpGet]
        public async Task<BaseResponse> GetAllRoles()
        {
            // Only roles with RoleStatus 1 are listed, without paging, and the projection fills
            // just RoleId and RoleName.
            var data = await roleRepos.Select.Where(a => a.RoleStatus == 1).ToListAsync(a => new AuthRole
            {
                RoleId = a.RoleId,
                RoleName = a.RoleName
            });
            return baseResponse.Success.Result(data);
        }

        [HttpPost]
        public async Task<BaseResponse> AddRole(RoleRequest roleRequest)
        {
            if (roleRequest == null || roleRequest.RoleName.IsNullOrWhiteSpace())
            {
                return baseResponse.ParameterAbnormal;
            }
            // Names must match exactly to count as duplicates. A new role starts with RoleStatus
            // 1, so it shows up in GetAllRoles straight away.
            if (await roleRepos.Select.AnyAsync(a => a.RoleName == roleRequest.RoleName))
            {
                return baseResponse.Fail("角色已存在");
            }
            await roleRepos.InsertAsync(new AuthRole
            {
                CreateTime = DateTime.Now,
                Remark = roleRequest.Remark,
                RoleName = roleRequest.RoleName,
                RoleStatus = 1
            });
            return baseResponse.Success;
        }

        [HttpPut]
        public async Task<BaseResponse> UpdateRole(RoleRequest roleRequest)
        {
            if (roleRequest == null || roleRequest.RoleName.IsNullOrWhiteSpace() || roleRequest.RoleId <= 0)
            {
                return baseResponse.ParameterAbnormal;
            }
            // The role being edited is left out of the duplicate check, so saving a role under its
            // own name still passes.
            if (await roleRepos.Select.AnyAsync(a => a.RoleName == roleRequest.RoleName && a.RoleId != roleRequest.RoleId))
            {
                return baseResponse.Fail("角色已存在");
            }
            // FirstAsync yields null when no role has this id, and that case is answered as a
            // parameter error.
            var role = await roleRepos.Select.Where(a => a.RoleId == roleRequest.RoleId).FirstAsync();
            if (role == null)
            {
                return baseResponse.ParameterAbnormal;
            }
            role.RoleName = roleRequest.RoleName;
            // The status is copied from the request as given, so any value other than 1 removes
            // the role from GetAllRoles.
            role.RoleStatus = roleRequest.RoleStatus;
            role.Remark = roleRequest.Remark;
            await roleRepos.UpdateAsync(role);
            return baseResponse.Success;
        }

        [HttpGet]
        public async Task<BaseResponse> GetAuthoritys(int index, int size, string filter)
        {
            if (index <= 0 || size <= 0)
            {
                return baseResponse.Return(100);
            }
            var sec = authorityRepos.Select;
            if (!filter.IsNullOrWhiteSpace())
            {
                filter = filter.Trim();
                sec = sec.Where(a => a.AuthorityValue.Contains(filter));
            }
            long total = 0;
            // Unlike the user and role lists, no navigation is included here, because authorities
            // are returned without links.
            var data = await sec.Page(index, size).Count(out total).ToListAsync();

            return baseResponse.Success.Result(new
            {
                Total = total,
                Data = data.Select(a => new
                {
                    a.AuthorityStatus,
                    a.AuthorityValue,
                    a.CreateTime,
                    a.AuthorityId
                }).ToList()
            });
        }

        [HttpGet]
        public async Task<BaseResponse> GetAllAuthoritys()
        {
            // Only authorities with AuthorityStatus 1 are listed, and just the id and value are
            // filled.
            var data = await authorityRepos.Select.Where(a => a.AuthorityStatus == 1).ToListAsync(a => new AuthAuthority()
            {
                AuthorityId = a.AuthorityId,
                AuthorityValue = a.AuthorityValue
            });
            return baseResponse.Success.Result(data);
        }

        [HttpPost]
        public async Task<BaseResponse> AddAuthority(AuthorityRequest authorityRequest)
        {
            if (authorityRequest == null || authorityRequest.AuthorityValue.IsNullOrWhiteSpace())
            {
                return baseResponse.ParameterAbnormal;
            }
            // The duplicate check is an exact match on AuthorityValue. New authorities start with
            // status 1, which GetAllAuthoritys filters on.
            if (await authorityRepos.Select.AnyAsync(a => a.AuthorityValue == authorityRequest.AuthorityValue))
            {
                return baseResponse.Fail("权限已存在");
            }
            await authorityRepos.InsertAsync(new AuthAuthority
            {
                CreateTime = DateTime.Now,
                AuthorityValue = authorityRequest.AuthorityValue,
                AuthorityStatus = 1
            });
            return baseResponse.Success;
        }

        [HttpPut]
        public async Task<BaseResponse> UpdateAuthority(AuthorityRequest authorityRequest)
        {
            if (authorityRequest == null || authorityRequest.AuthorityValue.IsNullOrWhiteSpace() || authorityRequest.AuthorityId <= 0)
            {
                return baseResponse.ParameterAbnormal;
            }
            // The authority being edited is excluded, so saving its current value again does not
            // count as a duplicate.
            if (await authorityRepos.Select.AnyAsync(a => a.AuthorityValue == authorityRequest.AuthorityValue && a.AuthorityId != authorityRequest.AuthorityId))
            {
                return baseResponse.Fail("权限已存在");
            }
            // If no authority has the id, FirstAsync returns null and the action answers
            // ParameterAbnormal.
            var authority = await authorityRepos.Select.Where(a => a.AuthorityId == authorityRequest.AuthorityId).FirstAsync();
            if (authority == null)
            {
                return baseResponse.ParameterAbnormal;
            }
            authority.AuthorityValue = authorityRequest.AuthorityValue;
            authority.AuthorityStatus = authorityRequest.AuthorityStatus;
            await authorityRepos.UpdateAsync(authority);
            return baseResponse.Success;
        }

        [Transaction]
        [HttpPut]
        public async virtual Task<BaseResponse> PutRoleAuthority([FromServices] IFreeSql fsql, RoleAuthorityRequest roleAuthorityRequest)
        {
            // An empty AuthorityIds list is accepted and clears every authority from the role. A
            // null list or a RoleId of 0 or less is rejected.
            if (roleAuthorityRequest == null || roleAuthorityRequest.RoleId <= 0 || roleAuthorityRequest.AuthorityIds == null)
            {
                return baseResponse.ParameterAbnormal;
            }

            // This reconciles AuthRoleAuthority rows the same way PutUsersRole does, keyed by the
            // integer RoleId. With existing {5,6} and requested {6,7}, link 5 is deleted and link
            // 7 is inserted.
            var data = await roleauthorityRepos.Select.Where(a => a.RoleId == roleAuthorityRequest.RoleId).ToListAsync();
            roleauthorityRepos.Delete(data.Where(a => !roleAuthorityRequest.AuthorityIds.Exists(b => a.AuthorityId == b)).ToList());

            roleauthorityRepos.Insert(roleAuthorityRequest.AuthorityIds.Where(a => !data.Exists(b => b.AuthorityId == a)).Select(a => new AuthRoleAuthority
            {
                RoleId = roleAuthorityRequest.RoleId,
                AuthorityId = a
            }).ToList());

            return baseResponse.Success;
        }
    }
}
