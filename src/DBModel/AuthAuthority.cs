/*
 * Maps the auth_authority table: a permission row with a database-assigned key, a status, a value
 * string and a creation time. It also exposes the role links that point at it through
 * AuthRoleAuthority.AuthorityId. Only members marked JsonProperty are serialized, so the
 * navigation list stays out of JSON.
 */
using System;
using System.Collections.Generic;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;

namespace GARMENIA.BasicAuth.Core.DBModel
{
    /// <summary>
    /// 权限表
    /// </summary>
    [Table(Name = "auth_authority")]
    [JsonObject(MemberSerialization.OptIn)]
    public class AuthAuthority
    {

        [JsonProperty]
        [Column(Name ="authority_id",  IsPrimary = true, DbType = "int", IsIdentity = true)]
        public int AuthorityId { get; set; }

        [JsonProperty]
        [Column(Name ="authority_status",  DbType = "int")]
        public int? AuthorityStatus { get; set; }

        [JsonProperty]
        [Column(Name ="authority_value", StringLength = 100)]
        public string AuthorityValue { get; set; }

        [JsonProperty]
        [Column(Name ="create_time",  DbType = "datetime")]
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// One-to-many: FreeSql fills this with the AuthRoleAuthority rows whose AuthorityId equals
        /// this row's key.
        /// </summary>
        [FreeSql.DataAnnotations.Navigate(nameof(AuthRoleAuthority.AuthorityId))]
        public virtual List<AuthRoleAuthority> AuthRoleAuthoritys { get; set; }


    }

}
