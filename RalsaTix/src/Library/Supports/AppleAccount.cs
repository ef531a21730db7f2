/*
 * Plain data holder with six string properties and no logic; nothing here checks or fills them.
 */
namespace RalsaTix.Library.Supports
{
    public class AppleAccount
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Token { get; set; }
        public string RealUserStatus { get; set; }
        public string UserId { get; set; }
    }
}
