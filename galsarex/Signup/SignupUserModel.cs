/*
 * Plain property bag for the values a signup collects; HttpWebSignup reads only its Firstname,
 * Lastname, Name, Password, ConfirmPassword and Email, so setting the others has no effect on that
 * request.
 */
namespace galsarex.Signup
{
    class SignupUserModel
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string Email { get; set; }
        public string Promocode { get; set; }
        public bool AssociateProfile { get; set; }
        public string Token { get; set; }
        public string PreferedLanguage { get; set; }
        public string Currency { get; set; }
        public string Subscription { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Zipcode { get; set; }
        public string City { get; set; }
    }
}
