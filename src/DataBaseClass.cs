/*
 * Helpers for dates and passwords, created with new wherever they are needed. CurrentDate and
 * DateToString produce Persian-calendar dates and turn "yyyy/mm/dd" text into the yyyymmdd form
 * that queries compare with. stringToDate and stringToDateForGrid turn that form back into slashed
 * text. HashPassword and CheckPassword store and verify salted PBKDF2 hashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace Melnora
{
    public class DataBaseClass
    {
        public DataBaseClass()
        {
        }
        /// <summary>
        /// Checks a year/month/day date and rewrites it in place as yyyymmdd, with month and day
        /// padded to two digits. Example: "1402/7/5" becomes "14020705". A two-digit year above 40
        /// gets "13" in front and any other gets "14", so "99/1/2" becomes "13990102" and "02/1/2"
        /// becomes "14020102".
        /// </summary>
        public bool DateToString(ref string Date)
        {
            bool OutPutIsTrue = true;
            if (Date != "")
            {
                byte tmp = 0;
                // A wrong length or a slash count other than two returns false and leaves Date
                // untouched.
                if (Date.Length < 6 || Date.Length > 10)
                    OutPutIsTrue = false;
                for (int i = 0; i < Date.Length; i++)
                    if (Date[i] == '/')
                        tmp++;
                if (tmp != 2)
                    OutPutIsTrue = false;
                if (OutPutIsTrue)
                {
                    int k = 0;
                    while (Date[k] != '/')
                        k++;
                    string year = Date.Substring(0, k);
                    Date = Date.Remove(0, k += 1);
                    k = 0;
                    while (Date[k] != '/')
                        k++;
                    string month = Date.Substring(0, k);
                    if (month.Length < 2)
                        month = "0" + month;
                    Date = Date.Remove(0, k += 1);
                    string day = Date;
                    if (day.Length < 2)
                        day = "0" + day;
                    if (year.Length == 2)
                        if (Convert.ToInt16(year) > 40)
                            year = "13" + year;
                        else
                            year = "14" + year;
                    // An out-of-range day or month still rewrites Date before false is returned;
                    // non-numeric parts make Convert throw FormatException.
                    if (Convert.ToInt32(day) > 31 || Convert.ToInt32(month) > 12)
                        OutPutIsTrue = false;
                    Date = year + month + day;
                }
            }
            return OutPutIsTrue;
        }
        /// <summary>
        /// Returns today's Persian-calendar date as "yyyy/mm/dd". It counts Gregorian days from
        /// year 1600 (gy2), shifts the count by 79, then splits it into 12053-day blocks worth 33
        /// years, 1461-day blocks worth 4 years and single years, and finally walks the month
        /// lengths.
        /// </summary>
        public string CurrentDate()
        {
            int[] gdaysofmonth = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            int[] jdaysofmonth = { 31, 31, 31, 31, 31, 31, 30, 30, 30, 30, 30, 29 };
            string[] MonthArray = { "", "Farvardin", "Ordibehesht", "Khordad", "Tir", "Mordad", "Shahrivar",
                    "Mehr", "Aban", "Azar", "Dey", "Bahman", "Esfand" };

            int jy, jm, jd;
            int gy = DateTime.Today.Year;
            int gm = DateTime.Today.Month;
            int gd = DateTime.Today.Day;
            int i;

            int gy2 = gy - 1600;
            int gm2 = gm - 1;
            int gd2 = gd - 1;

            int gDayNo = 365 * gy2 + (gy2 + 3) / 4 - (gy2 + 99) / 100 + (gy2 + 399) / 400;

            for (i = 0; i < gm2; ++i)
                gDayNo += gdaysofmonth[i];
            // After February a leap day is added; gy2 has the same leap status as gy because 1600
            // is a multiple of 400.
            if (gm2 > 1 && ((gy2 % 4 == 0 && gy2 % 100 != 0) || (gy2 % 400 == 0)))
                ++gDayNo;

            gDayNo += gd2;

            int jDayNo = gDayNo - 79;

            int jNp = jDayNo / 12053;
            jDayNo %= 12053;

            jy = 979 + 33 * jNp + 4 * (jDayNo / 1461);

            jDayNo %= 1461;

            // The first year of each 4-year block counts 366 days. Example: jDayNo 400 adds 399 /
            // 365 = 1 year and leaves 399 % 365 = 34.
            if (jDayNo >= 366)
            {
                jy += (jDayNo - 1) / 365;
                jDayNo = (jDayNo - 1) % 365;
            }

            // Example: day 40 of the year leaves 40 − 31 = 9, so jm = 2 and jd = 10. The loop
            // stops at i = 11, so any remainder lands in the twelfth month.
            for (i = 0; i < 11 && jDayNo >= jdaysofmonth[i]; ++i)
            {
                jDayNo -= jdaysofmonth[i];
            }
            jm = i + 1;
            jd = jDayNo + 1;

            return (jy.ToString() + "/" + jm.ToString("00") + "/" + jd.ToString("00"));
        }
        // Passwords are kept as salted PBKDF2 hashes: "pbkdf2$" + salt + "$" + hash, in base64 (48 characters).
        public string HashPassword(string Password)
        {
            // Eight random salt bytes make two hashes of the same password differ. The 10000
            // iterations and the 20-byte output must stay the same as in CheckPassword, or stored
            // hashes no longer verify.
            byte[] salt = new byte[8];
            using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
                random.GetBytes(salt);
            using (var pbkdf2 = new System.Security.Cryptography.Rfc2898DeriveBytes(Password, salt, 10000))
                return "pbkdf2$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(pbkdf2.GetBytes(20));
        }
        // A password still kept as plain text is compared as it is, and on a match replaced by its hash.
        public bool CheckPassword(string Password, string Stored, string UserID)
        {
            // Stored text that does not split into exactly three '$'-separated parts with "pbkdf2"
            // first is treated as plain text.
            string[] parts = Stored.Split('$');
            if (parts.Length != 3 || parts[0] != "pbkdf2")
            {
                if (Password != Stored)
                    return false;
                using (SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand("update tblusers set password=@password where id = @id", conn);
                    cmd.Parameters.AddWithValue("@password", HashPassword(Password));
                    cmd.Parameters.AddWithValue("@id", UserID);
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            // Recomputes the hash with the stored salt and compares the base64 strings; a salt
            // that is not valid base64 makes FromBase64String throw.
            using (var pbkdf2 = new System.Security.Cryptography.Rfc2898DeriveBytes(Password, Convert.FromBase64String(parts[1]), 10000))
                return Convert.ToBase64String(pbkdf2.GetBytes(20)) == parts[2];
        }
        /// <summary>
        /// Turns yyyymmdd into dd/mm/yyyy, for example "14020705" into "05/07/1402". Text that
        /// already has a slash or is shorter than 8 characters is returned unchanged.
        /// </summary>
        public string stringToDate(string text)
        {
            string result = "";
            if (text.Contains("/"))
                return text;
            else if (text.Length < 8)
                return text;
            else
            {
                result = text.Substring(6, 2);
                result = result + "/" + text.Substring(4, 2);
                result = result + "/" + text.Substring(0, 4);
                return result;
            }
        }
        /// <summary>
        /// Turns yyyymmdd into yyyy/mm/dd, for example "14020705" into "1402/07/05". There is no
        /// length check, so text shorter than 8 characters makes Substring throw.
        /// </summary>
        public string stringToDateForGrid(string text)
        {
            string result = text.Substring(0, 4);
            result = result + "/" + text.Substring(4, 2);
            result = result + "/" + text.Substring(6, 2);
            return result;
        }
    }
}
