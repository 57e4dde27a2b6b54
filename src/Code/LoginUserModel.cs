/*
 * Plain data holder for a login result: token, prKey and isLogin.
 */
namespace Code
{
    class LoginUserModel
    {
        public string token { get; set; }

        public string prKey { get; set; }

        public bool isLogin { get; set; }
    }
}
