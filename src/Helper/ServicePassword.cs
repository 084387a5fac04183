using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Helper
{
    public class ServicePassword
    {
        // holds for one hour: derived from today's date and the hour (the current one when null)
        public static string GetTemporaryServicePassword(string hour)
        {
            DateTime now = DateTime.Now;
            int hourOfDay = hour == null ? now.Hour : int.Parse(hour);
            string stamp = now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + hourOfDay.ToString("00");

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(stamp));
                return BitConverter.ToString(hash, 0, 4).Replace("-", "");
            }
        }
    }
}
