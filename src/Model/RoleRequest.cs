/*
 * Request body for a role: id, name, remark and numeric status.
 */
namespace GARMENIA.BasicAuth.Core.Model
{
    public class RoleRequest
    {
        public int RoleId{ get; set; }
        public string RoleName{ get; set; }
        public string Remark{ get; set; }
        public int RoleStatus{ get; set; }
    }
}
