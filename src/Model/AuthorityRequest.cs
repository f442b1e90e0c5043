/*
 * Request body holding one authority's id, permission value and numeric status.
 */
namespace GARMENIA.BasicAuth.Core.Model
{
    public class AuthorityRequest 
    {
        public string AuthorityValue { get; set; }
        public int AuthorityId { get; set; }
        public int AuthorityStatus { get; set; }

    }
}
