/*
 * Request body pairing one role id with a list of authority ids.
 */
using System.Collections.Generic;

namespace GARMENIA.BasicAuth.Core.Model.AuthRequest
{
    public class RoleAuthorityRequest
    {
        public int RoleId { get; set; }
        public List<int> AuthorityIds { get; set; }
    }
}
