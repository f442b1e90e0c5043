/*
 * Maps auth_role, a role with a database-assigned key, a name, a remark, a status and a creation
 * time. Two one-to-many navigations reach its join rows: AuthRoleAuthority for the authorities it
 * grants and AuthUsersRole for the users it is assigned to. Each is matched on the child's RoleId.
 */
using System;
using System.Collections.Generic;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;

namespace GARMENIA.BasicAuth.Core.DBModel
{
    [Table(Name = "auth_role")]
    [JsonObject(MemberSerialization.OptIn)]
    public class AuthRole
    {

        /// <summary>
        /// IsIdentity means the database assigns this key on insert; an object not yet saved holds
        /// the int default of 0.
        /// </summary>
        [JsonProperty]
        [Column(Name ="role_id",  IsPrimary = true, DbType = "int", IsIdentity = true)]
        public int RoleId { get; set; }

        [JsonProperty]
        [Column(Name ="create_time",  DbType = "datetime")]
        public DateTime? CreateTime { get; set; }

        [JsonProperty]
        [Column(Name ="remark", StringLength = 200)]
        public string Remark { get; set; }

        [JsonProperty]
        [Column(Name ="role_name", StringLength = 100)]
        public string RoleName { get; set; }

        [JsonProperty]
        [Column(Name ="role_status",  DbType = "int")]
        public int? RoleStatus { get; set; }
        [FreeSql.DataAnnotations.Navigate(nameof(AuthRoleAuthority.RoleId))]
        public virtual List<AuthRoleAuthority> AuthRoleAuthoritys { get; set; }
        [FreeSql.DataAnnotations.Navigate(nameof(AuthUsersRole.RoleId))]
        public virtual List<AuthUsersRole> AuthUsersRoles { get; set; }


    }

}
