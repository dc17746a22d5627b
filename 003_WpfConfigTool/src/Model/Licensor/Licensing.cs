// Stand-in for the tool's licence check. The key algorithm of the original licensing library is not
// available, so this stand-in always refuses: the tool is never registered, no days are left, and
// every vendor key is rejected. The check stays in force; no key is made and none passes.
using System;
using System.Security.Cryptography;
using System.Text;

namespace WpfConfigTool.Model.Licensor
{
    /// <summary>
    /// Licence state of the tool, asked by PanelConfig before Send and the logo commands, and by
    /// AuthenticationDialog.
    /// </summary>
    internal static class Licensing
    {
        /// <summary>
        /// Always false: no key is ever accepted by this stand-in.
        /// </summary>
        public static bool IsRegistered()
        {
            return false;
        }

        /// <summary>
        /// Always 0: without a registration there are no licence days left.
        /// </summary>
        public static int GetNumberOfDaysLeft()
        {
            return 0;
        }

        /// <summary>
        /// The code the customer quotes when asking for a key: twelve hex digits in groups of four,
        /// taken from a hash of this machine's name.
        /// </summary>
        public static string GetCustomerCode()
        {
            byte[] hash;
            using (SHA1 sha = SHA1.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant()));
            }
            string hex = BitConverter.ToString(hash, 0, 6).Replace("-", string.Empty);
            return string.Format("{0}-{1}-{2}", hex.Substring(0, 4), hex.Substring(4, 4), hex.Substring(8, 4));
        }

        /// <summary>
        /// Always false: the key cannot be checked without the original algorithm, so every key is
        /// refused and the tool stays unregistered.
        /// </summary>
        public static bool SetVendorKey(string key)
        {
            return false;
        }
    }
}
