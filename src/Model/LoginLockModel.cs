/*
 * Failed-login counter and lock flag, cached per user name and mirrored to the user row.
 */
namespace GARMENIA.BasicAuth.Core.Model
{
    public class LoginLockModel
    {
        public int LoginErrorCount { get; set; }
        public bool IsLock { get; set; }

    }
}
