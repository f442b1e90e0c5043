/*
 * Maps auth_operation, a log row that records a named operation with its description, client IP
 * and time against the user given by users_id. Its key is a string of up to 32 characters that the
 * caller supplies; the database does not generate it.
 */
using System;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;

namespace GARMENIA.BasicAuth.Core.DBModel
{
    [Table(Name = "auth_operation")]
    [JsonObject(MemberSerialization.OptIn)]
    public class AuthOperation
    {

        [JsonProperty]
        [Column(Name ="operation_id", StringLength = 32, IsPrimary = true)]
        public string OperationId { get; set; }

        private string _UsersId;
        [JsonProperty]
        [Column(Name ="users_id", StringLength = 32)]
        public string UsersId { 
				get => _UsersId; 
				// Changing the foreign key clears the loaded AuthUsers navigation, so a user
				// object loaded for the old id is not kept beside the new one. Assigning the same
				// value returns early and keeps the navigation.
				set {
					if (_UsersId == value) return;
					_UsersId = value;
					AuthUsers = null;
				}
			}

        [JsonProperty]
        [Column(Name ="create_time",  DbType = "datetime")]
        public DateTime? CreateTime { get; set; }

        [JsonProperty]
        [Column(Name ="ip", StringLength = 50)]
        public string Ip { get; set; }

        [JsonProperty]
        [Column(Name ="operation_desc", StringLength = 500)]
        public string OperationDesc { get; set; }

        [JsonProperty]
        [Column(Name ="operation_name", StringLength = 50)]
        public string OperationName { get; set; }
        [FreeSql.DataAnnotations.Navigate(nameof(UsersId))]
        public virtual AuthUsers AuthUsers { get; set; }

    }

}
