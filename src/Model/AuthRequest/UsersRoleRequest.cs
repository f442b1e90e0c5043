/*
 * Request body carrying a user id and a list of role ids.
 */
using System.Collections.Generic;

namespace GARMENIA.BasicAuth.Core.Model.AuthRequest
{
    public class UsersRoleRequest
    {
        public string UsersId { get; set; }
        public List<int> RoleIds { get; set; }
    }
}
