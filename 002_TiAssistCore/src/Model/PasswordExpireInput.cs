/*
 * Takes the day count as an int and stores it as text; for example, 90 becomes "90". The class has
 * no parameterless constructor.
 */
namespace TiAssist.Core.Model
{
    public class PasswordExpireInput
    {
        public string PASSWORD_VALIDITY_DURATION { get; set; }

        public PasswordExpireInput(int days)
        {
            PASSWORD_VALIDITY_DURATION = days.ToString();
        }
    }
}
