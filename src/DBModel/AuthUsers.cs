/*
 * Maps auth_users, the account row. It holds a 32-character string key, a user name, the stored
 * password, creation and update times, and the login-failure state. Its navigations list the
 * user's operation log rows and role assignments, each matched on the child's UsersId.
 */
using System;
using System.Collections.Generic;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;

namespace GARMENIA.BasicAuth.Core.DBModel
{
    [Table(Name = "auth_users")]
    [JsonObject(MemberSerialization.OptIn)]
    public class AuthUsers
    {

        /// <summary>
        /// The caller supplies the key. The seeding code uses Guid.NewGuid().ToString("N"), which
        /// gives exactly 32 hex digits and so fits StringLength 32.
        /// </summary>
        [JsonProperty]
        [Column(Name ="users_id", StringLength = 32, IsPrimary = true)]
        public string UsersId { get; set; }

        [JsonProperty]
        [Column(Name ="create_time",  DbType = "datetime")]
        public DateTime? CreateTime { get; set; }

        [JsonProperty]
        [Column(Name ="password", StringLength = 50)]
        public string Password { get; set; }

        [JsonProperty]
        [Column(Name ="update_time",  DbType = "datetime")]
        public DateTime? UpdateTime { get; set; }

        [JsonProperty]
        [Column(Name ="users_name", StringLength = 50)]
        public string UsersName { get; set; }

        /// <summary>
        /// Wrong passwords since the last good login, as cached in the LoginLockModel.
        /// </summary>
        [JsonProperty]
        [Column(Name ="login_error_count",  DbType = "int")]
        public int LoginErrorCount { get; set; }

        /// <summary>
        /// Locked after AuthConfig.LoginError wrong passwords, as cached in the LoginLockModel.
        /// </summary>
        [JsonProperty]
        [Column(Name ="login_locked")]
        public bool LoginLocked { get; set; }
        /// <summary>
        /// Neither navigation has JsonProperty, so under opt-in serialization they are never
        /// written to JSON, even when loaded.
        /// </summary>
        [FreeSql.DataAnnotations.Navigate(nameof(AuthOperation.UsersId))]
        public virtual List<AuthOperation> AuthOperations { get; set; }
        [FreeSql.DataAnnotations.Navigate(nameof(AuthUsersRole.UsersId))]
        public virtual List<AuthUsersRole> AuthUsersRoles { get; set; }


    }

}
