/*
 * Maps auth_users_role, the join row that assigns one role to one user, with navigations to both
 * AuthUsers and AuthRole. Both foreign keys can be null: RoleId is an int? and UsersId is a
 * string.
 */
using FreeSql.DataAnnotations;
using Newtonsoft.Json;

namespace GARMENIA.BasicAuth.Core.DBModel
{
    [Table(Name = "auth_users_role")]
    [JsonObject(MemberSerialization.OptIn)]
    public class AuthUsersRole
    {

        [JsonProperty]
        [Column(Name ="auth_users_role_id",  IsPrimary = true, DbType = "int", IsIdentity = true)]
        public int AuthUsersRoleId { get; set; }

        private int? _RoleId;
        [JsonProperty]
        [Column(Name ="role_id",  DbType = "int")]
        public int? RoleId { 
				get => _RoleId; 
				set {
					// Clears AuthRole only when the id really changes; an equal assignment, null
					// to null included, does nothing.
					if (_RoleId == value) return;
					_RoleId = value;
					AuthRole = null;
				}
			}

        private string _UsersId;
        [JsonProperty]
        [Column(Name ="users_id", StringLength = 32)]
        public string UsersId { 
				get => _UsersId; 
				set {
					// Same rule for the user key: a new id drops the loaded AuthUsers, and an
					// equal one keeps it.
					if (_UsersId == value) return;
					_UsersId = value;
					AuthUsers = null;
				}
			}
        [FreeSql.DataAnnotations.Navigate(nameof(UsersId))]
        public virtual AuthUsers AuthUsers { get; set; }
        [FreeSql.DataAnnotations.Navigate(nameof(RoleId))]
        public virtual AuthRole AuthRole { get; set; }

    }

}
