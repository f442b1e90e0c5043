/*
 * Exposes a JSON API for logging in, registering, and managing users, roles, authority items and
 * the links between them, and every action answers with a BaseResponse. Login and Register
 * validate the request, set the caller's IP on the injected MethodBase and pass the credentials to
 * it. The remaining actions carry AuthActionAttribute with the "management" argument. The list
 * actions share one pattern: reject non-positive paging, optionally filter by a trimmed substring,
 * page the query and return the total beside the rows. The two Put actions run under a Transaction
 * attribute and sync a link table to the requested id list.
 */
using FreeSql;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;
using GARMENIA.BasicAuth.Core.AttributeExt;
using GARMENIA.BasicAuth.Core.DBModel;
using GARMENIA.BasicAuth.Core.Expand;
using GARMENIA.BasicAuth.Core.Extensions;
using GARMENIA.BasicAuth.Core.Filters;
using GARMENIA.BasicAuth.Core.Model;
using GARMENIA.BasicAuth.Core.Model.AuthRequest;

namespace GARMENIA.BasicAuth.Core.Controllers
{
    /// <summary>
    /// Routes follow "api/[controller]/[action]", so each action is reached at api/Auth/ plus its
    /// method name, for example POST api/Auth/Login.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]")]
    public class AuthController : ControllerBase
    {
        #region 变量

        /// <summary>
        /// 日志
        /// </summary>
        public Microsoft.Extensions.Logging.ILogger<AuthController> _logger { get; set; }

        /// <summary>
        /// 基础操作
        /// </summary>
        public MethodBase methodBase { get; set; }

        /// <summary>
        /// 返回
        /// </summary>
        public BaseResponse baseResponse { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public Microsoft.Extensions.Logging.ILogger<AuthController> logger { get; set; }

        /// <summary>
        /// 权限角色
        /// </summary>
        public BaseRepository<AuthUsersRole> usersroleRepos { get; set; }

        /// <summary>
        /// 权限用户
        /// </summary>
        public BaseRepository<AuthUsers> usersRepos { get; set; }


        /// <summary>
        /// 权限角色
        /// </summary>
        public BaseRepository<AuthRole> roleRepos { get; set; }

        /// <summary>
        /// 权限项
        /// </summary>
        public BaseRepository<AuthAuthority> authorityRepos { get; set; }

        /// <summary>
        /// 角色-权限项
        /// </summary>
        public BaseRepository<AuthRoleAuthority> roleauthorityRepos { get; set; }

        #endregion

        #region Ctor

        /// <summary>
        /// The constructor sets nothing, yet every action reads baseResponse and most read a
        /// repository property, so these properties must be assigned from outside before a request
        /// is handled or the action throws a NullReferenceException.
        /// </summary>
        public AuthController()
        {

        }

        #endregion

        #region Login

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginRequest"></param>
        /// <param name="methodBase"></param>
        /// <returns></returns>
        [HttpPost, XSSFieldFilter()]
        public async Task<BaseResponse> Login([FromBody] LoginRequest loginRequest, [FromServices] MethodBase methodBase)
        {
            // Both u and p must be non-empty; a missing body or an empty field ends the request
            // with response code 100 before MethodBase is touched.
            if (loginRequest == null || string.IsNullOrEmpty(loginRequest.u) || string.IsNullOrEmpty(loginRequest.p))
            {
                return baseResponse.Return(100);
            }
            // The methodBase used here is the [FromServices] parameter, which hides the property
            // of the same name; the IP is set on this instance before VerPassword and LoginFinish
            // run on it.
            methodBase.IP = Request.HttpContext.GetClientUserIp();
            var result = await methodBase.VerPassword(loginRequest.u, loginRequest.p);
            if (result.success)
            {
                // The "N" format gives 32 lowercase hex digits with no hyphens; the same string is
                // passed to LoginFinish and returned to the client as t.
                var token = System.Guid.NewGuid().ToString("N");
                // The "as" cast yields null whenever result.result is not an AuthUsers, so
                // LoginFinish gets the user object only when VerPassword stored one of that type.
                await methodBase.LoginFinish(token, result.result as AuthUsers);
                return baseResponse.Success.Result(new
                {
                    u = loginRequest.u,
                    t = token
                });
            }
            // On failure the message produced by MethodBase is passed through Fail unchanged.
            return baseResponse.Fail(result.message);
        }

        /// <summary>
        /// Registers a user through MethodBase with the same u/p validation and IP setting as
        /// Login, but issues no token; on success it returns only the new user's UsersId, which
        /// requires result.result to be an AuthUsers, since a null from the "as" cast would throw
        /// when UsersId is read.
        /// </summary>
        [HttpPost, XSSFieldFilter()]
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
                return baseResponse.Success.Result((result.result as AuthUsers).UsersId);
            }
            return baseResponse.Fail(result.message);
        }

        #endregion

        #region 用户管理
        /// <summary>
        /// Pages through users, optionally filtered by name, returning each with the ids of its
        /// roles. Example: index 2, size 10 asks for the second page of ten, rows 11 to 20, since
        /// FreeSql's Page takes a 1-based page number; that is why both must be positive.
        /// </summary>
        [HttpGet, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
        public async Task<BaseResponse> GetUsers(int index, int size,string filter)
        {
            if (index <= 0 || size <= 0)
            {
                return baseResponse.Return(100);
            }
            var sec= usersRepos.Select;
            // The filter is trimmed and matched as a substring of UsersName, so " ad " finds
            // "admin"; a null, empty or whitespace-only filter leaves the query unfiltered.
            if(!filter.IsNullOrWhiteSpace()) {
                filter=filter.Trim();
                sec=sec.Where(a => a.UsersName.Contains(filter));
            }
            var total = 0L;
            // IncludeMany loads each user's AuthUsersRoles rows with the page, and Count(out
            // total) fills total from the filtered query so the client can work out how many pages
            // exist.
            var data= await sec.Page(index, size).IncludeMany(a=>a.AuthUsersRoles).Count(out total).ToListAsync();
            return baseResponse.Success.Result(new
            {
                total=total,
                list= data.Select(a=>new
                {
                    username=a.UsersName,
                    userid=a.UsersId,
                    createtime=a.CreateTime,
                    roles=a.AuthUsersRoles?.Select(b=>b.RoleId).ToList()
                }).ToList()
            });
        }

        /// <summary>
        /// 添加或修改用户角色
        /// : 用户角色TIPS：用户可以没有角色
        /// </summary>
        /// <param name="fsql"></param>
        /// <param name="usersRoleRequests"></param>
        /// <returns></returns>
        [Transaction, XSSFieldFilter(), HttpPut, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
        public virtual async Task<BaseResponse> PutUsersRole([FromServices] IFreeSql fsql, UsersRoleRequest usersRoleRequests)
        {
            // RoleIds may be empty but not null: an empty list is valid and removes every role
            // from the user.
            if (usersRoleRequests==null || usersRoleRequests.UsersId.IsNullOrWhiteSpace() || usersRoleRequests.RoleIds==null)
            {
                return baseResponse.ParameterAbnormal;
            }
            // Syncs the user's links in three steps: load the current rows, delete those whose
            // RoleId is absent from the request, then insert requested ids not already linked.
            // Example: existing roles {1, 2} and request {2, 3} delete the link to 1, keep 2
            // untouched and insert 3.
            var data = await usersroleRepos.Select.Where(a => a.UsersId == usersRoleRequests.UsersId).ToListAsync();
            usersroleRepos.Delete(data.Where(a => !usersRoleRequests.RoleIds.Exists(b => a.RoleId == b)).ToList());
            // Duplicates in RoleIds are not collapsed: a request {3, 3} with no existing link to 3
            // inserts two rows for role 3.
            usersroleRepos.Insert(usersRoleRequests.RoleIds.Where(a => !data.Exists(b => b.RoleId == a)).Select(a => new AuthUsersRole()
            {
                RoleId = a,
                UsersId = usersRoleRequests.UsersId
            }).ToList());
            return baseResponse.Success;
        }
        #endregion

        #region 角色管理

        /// <summary>
        /// 获取所有角色
        /// </summary>
        /// <returns></returns>
        [HttpGet, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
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
            var total = 0L;
            // Same paging and filtering as GetUsers; IncludeMany loads AuthRoleAuthoritys so each
            // role comes back with its authority ids, and authoritys is null if that collection
            // was not filled.
            var data = await sec.Page(index, size).IncludeMany(a => a.AuthRoleAuthoritys).Count(out total).ToListAsync();
            return baseResponse.Success.Result(new
            {
                total = total,
                list = data.Select(a => new
                {
                    remark=a.Remark,
                    rolename = a.RoleName,
                    rolestatus = a.RoleStatus,
                    createtime = a.CreateTime,
                    roleid = a.RoleId,
                    authoritys=a.AuthRoleAuthoritys?.Select(b=>b.AuthorityId).ToList()
                }).ToList()
            });
        }

        /// <summary>
        /// 获取所有角色
        /// 仅正常状态=1
        /// </summary>
        /// <returns></returns>
        [HttpGet, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
        public async Task<BaseResponse> GetAllRoles()
        {
            // Only roles with RoleStatus 1 are returned, and the projection fills just RoleId and
            // RoleName, so every other AuthRole field in the response keeps its default value.
            var data = await roleRepos.Select.Where(a => a.RoleStatus==1).ToListAsync(a=>new AuthRole()
            {
                RoleId=a.RoleId,
                RoleName=a.RoleName
            });
            return baseResponse.Success.Result(data);
        }

        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="roleRequest"></param>
        /// <returns></returns>
        [XSSFieldFilter(), HttpPost, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
        public async Task<BaseResponse> AddRole(RoleRequest roleRequest)
        {
            if (roleRequest == null || roleRequest.RoleName.IsNullOrWhiteSpace())
            {
                return baseResponse.ParameterAbnormal;
            }
            // The duplicate check is exact equality on RoleName and runs before the insert; a name
            // already in use returns the failure text "角色已存在".
            if (await roleRepos.Select.AnyAsync(a => a.RoleName == roleRequest.RoleName))
            {
                return baseResponse.Fail("角色已存在");
            }
            // New roles always start with RoleStatus 1, the value GetAllRoles filters on, and take
            // CreateTime from the server's local clock; RoleId is not set here.
            await roleRepos.InsertAsync(new AuthRole()
            {
                CreateTime=DateTime.Now,
                Remark=roleRequest.Remark,
                RoleName=roleRequest.RoleName,
                RoleStatus=1
            });
            return baseResponse.Success;
        }

        /// <summary>
        /// 修改角色
        /// </summary>
        /// <param name="roleRequest"></param>
        /// <returns></returns>
        [XSSFieldFilter(), HttpPut, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
        public async Task<BaseResponse> UpdateRole(RoleRequest roleRequest)
        {
            if (roleRequest == null || roleRequest.RoleName.IsNullOrWhiteSpace() || roleRequest.RoleId <= 0)
            {
                return baseResponse.ParameterAbnormal;
            }
            // The uniqueness check excludes the role's own id, so saving a role under its current
            // name passes while taking another role's name fails.
            if (await roleRepos.Select.AnyAsync(a => a.RoleName == roleRequest.RoleName&&a.RoleId!=roleRequest.RoleId))
            {
                return baseResponse.Fail("角色已存在");
            }
            // FirstAsync returns null when no role has this id, which is reported as
            // ParameterAbnormal, the same response as invalid input.
            var role = await roleRepos.Select.Where(a => a.RoleId == roleRequest.RoleId).FirstAsync();
            if (role == null)
            {
                return baseResponse.ParameterAbnormal;
            }
            role.RoleName = roleRequest.RoleName;
            role.RoleStatus = roleRequest.RoleStatus;
            // Name, status and remark are all replaced from the request, so a request without
            // Remark clears the stored remark; CreateTime keeps its stored value.
            role.Remark = roleRequest.Remark;
            await roleRepos.UpdateAsync(role);
            return baseResponse.Success;
        }

        #endregion

        #region 权限项管理

        /// <summary>
        /// 获取所有权限项
        /// </summary>
        /// <param name="index"></param>
        /// <param name="size"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpGet, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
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
                // Filters on AuthorityValue the way GetRoles filters on RoleName; no related rows
                // are included, so each item carries only its own fields.
                sec = sec.Where(a => a.AuthorityValue.Contains(filter));
            }
            var total = 0L;
            var data = await sec.Page(index, size).Count(out total).ToListAsync();
            return baseResponse.Success.Result(new
            {
                total = total,
                list = data.Select(a => new
                {
                    authoritystatus = a.AuthorityStatus,
                    authorityvalue = a.AuthorityValue,
                    createtime = a.CreateTime,
                    authorityid = a.AuthorityId
                }).ToList()
            });
        }

        /// <summary>
        /// 获取所有权限项
        /// </summary>
        /// <returns></returns>
        [HttpGet, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
        public async Task<BaseResponse> GetAllAuthoritys()
        {
            // Mirrors GetAllRoles: only items with AuthorityStatus 1, with just AuthorityId and
            // AuthorityValue filled.
            var data = await authorityRepos.Select.Where(a => a.AuthorityStatus == 1).ToListAsync(a => new AuthAuthority()
            {
                AuthorityId=a.AuthorityId,
                AuthorityValue=a.AuthorityValue
            });
            return baseResponse.Success.Result(data);
        }

        /// <summary>
        /// 添加权限项
        /// </summary>
        /// <param name="authorityRequest"></param>
        /// <returns></returns>
        [XSSFieldFilter(), HttpPost, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
        public async Task<BaseResponse> AddAuthority(AuthorityRequest authorityRequest)
        {
            if (authorityRequest == null || authorityRequest.AuthorityValue.IsNullOrWhiteSpace())
            {
                return baseResponse.ParameterAbnormal;
            }
            // AuthorityValue acts as the unique key for authority items; an exact match blocks the
            // insert with "权限已存在".
            if (await authorityRepos.Select.AnyAsync(a => a.AuthorityValue == authorityRequest.AuthorityValue))
            {
                return baseResponse.Fail("权限已存在");
            }
            await authorityRepos.InsertAsync(new AuthAuthority()
            {
                CreateTime=DateTime.Now,
                AuthorityValue=authorityRequest.AuthorityValue,
                AuthorityStatus =1
            });
            return baseResponse.Success;
        }


        /// <summary>
        /// 修改权限项
        /// </summary>
        /// <param name="authorityRequest"></param>
        /// <returns></returns>
        [HttpPut, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" }), XSSFieldFilter()]
        public async Task<BaseResponse> UpdateAuthority(AuthorityRequest authorityRequest)
        {
            if (authorityRequest == null || authorityRequest.AuthorityValue.IsNullOrWhiteSpace() || authorityRequest.AuthorityId <= 0)
            {
                return baseResponse.ParameterAbnormal;
            }
            // As in UpdateRole, the item's own id is excluded so an unchanged value can be saved
            // again.
            if (await authorityRepos.Select.AnyAsync(a => a.AuthorityValue == authorityRequest.AuthorityValue && a.AuthorityId != authorityRequest.AuthorityId))
            {
                return baseResponse.Fail("权限已存在");
            }
            var authority = await authorityRepos.Select.Where(a => a.AuthorityId == authorityRequest.AuthorityId).FirstAsync();
            if (authority == null)
            {
                return baseResponse.ParameterAbnormal;
            }
            // Only AuthorityValue and AuthorityStatus are copied from the request; CreateTime
            // keeps its stored value.
            authority.AuthorityValue = authorityRequest.AuthorityValue;
            authority.AuthorityStatus = authorityRequest.AuthorityStatus;
            await authorityRepos.UpdateAsync(authority);
            return baseResponse.Success;
        }

        #endregion

        #region 角色+权限项
        /// <summary>
        /// 添加或修改权限到角色
        /// TIPS: 角色可以没有权限项
        /// </summary>
        /// <param name="fsql"></param>
        /// <param name="roleAuthorityRequest"></param>
        /// <returns></returns>
        [Transaction, XSSFieldFilter(), HttpPut, TypeFilter(typeof(Fileter.AuthActionAttribute), Arguments = new object[] { "management" })]
        public virtual async Task<BaseResponse> PutRoleAuthority([FromServices] IFreeSql fsql, RoleAuthorityRequest roleAuthorityRequest)
        {
            // RoleId must be positive and AuthorityIds non-null; an empty AuthorityIds list is
            // accepted and strips every authority from the role.
            if (roleAuthorityRequest == null  || roleAuthorityRequest.RoleId <= 0 || roleAuthorityRequest.AuthorityIds == null)
            {
                return baseResponse.ParameterAbnormal;
            }
            // Same diff as PutUsersRole, keyed on RoleId: with existing {5, 6} and request {6, 7},
            // the link to 5 is deleted and one for 7 is inserted; each repeat of an id in
            // AuthorityIds inserts another row.
            var data = await roleauthorityRepos.Select.Where(a => a.RoleId == roleAuthorityRequest.RoleId).ToListAsync();
            roleauthorityRepos.Delete(data.Where(a => !roleAuthorityRequest.AuthorityIds.Exists(b => a.AuthorityId == b)).ToList());
            roleauthorityRepos.Insert(roleAuthorityRequest.AuthorityIds.Where(a => !data.Exists(b => b.AuthorityId == a)).Select(a=>new AuthRoleAuthority()
            {
                RoleId=roleAuthorityRequest.RoleId,
                AuthorityId=a
            }).ToList());
            return baseResponse.Success;
        }
        #endregion
    }
}
