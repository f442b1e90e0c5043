/*
 * Maps auth_role_authority, the join row that grants one authority to one role, with FreeSql
 * navigations to both ends. Each foreign-key setter drops its cached navigation when the id
 * changes, so a new id is never paired with the entity loaded for the old one.
 */
using FreeSql.DataAnnotations;
using Newtonsoft.Json;

namespace GARMENIA.BasicAuth.Core.DBModel
{
    [Table(Name = "auth_role_authority")]
    [JsonObject(MemberSerialization.OptIn)]
    public class AuthRoleAuthority
    {

        [JsonProperty]
        [Column(Name ="auth_role_authority_id",  IsPrimary = true, DbType = "int", IsIdentity = true)]
        public int AuthRoleAuthorityId { get; set; }

        private int _AuthorityId;
        [JsonProperty]
        [Column(Name ="authority_id",  DbType = "int")]
        public int AuthorityId { 
				get => _AuthorityId; 
				set {
					if (_AuthorityId == value) return;
					_AuthorityId = value;
					AuthAuthority = null;
				}
			}

        /// <summary>
        /// RoleId is nullable but AuthorityId is not, so a row can lack a role yet always holds an
        /// authority id, which is 0 if never set.
        /// </summary>
        private int? _RoleId;
        [JsonProperty]
        [Column(Name ="role_id",  DbType = "int")]
        public int? RoleId { 
				get => _RoleId; 
				set {
					if (_RoleId == value) return;
					_RoleId = value;
					AuthRole = null;
				}
			}
        [FreeSql.DataAnnotations.Navigate(nameof(AuthorityId))]
        public virtual AuthAuthority AuthAuthority { get; set; }
        [FreeSql.DataAnnotations.Navigate(nameof(RoleId))]
        public virtual AuthRole AuthRole { get; set; }

    }

}
