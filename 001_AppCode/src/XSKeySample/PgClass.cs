/*
 * Loads a native XSKey library through P/Invoke and uses a few of its entry points to decide
 * whether a particular hardware key is attached. keycheck first enumerates keys with XSKeyFind. If
 * that call throws or reports 1, it copies XSKey.dll from the site's bin folder into the Windows
 * System32 folder and enumerates again. It then reads the hardware ID and software ID of the key
 * at index 0, compares both against fixed strings, and logs off that key. Any nonzero native
 * status or any failed step ends the check with false.
 */
using System;
using System.Web;
using System.Runtime.InteropServices;
using System.IO;
namespace XSKeySample
{
    /// <summary>
    /// Every native method returns a UInt32 status, and keycheck treats 0 as success; the byte
    /// arrays are buffers the caller allocates.
    /// </summary>
    public class PgClass
    {
        /// <summary>
        /// The number of keys found is written into pdwCount, but keycheck ignores that count and
        /// uses only the returned status.
        /// </summary>
        [DllImport("XSKey", EntryPoint = "XSKeyFind")]
        public static extern UInt32 XSKeyFind(ref UInt32 pdwCount);

        [DllImport("XSKey", EntryPoint = "XSKeyGetHID")]
        public static extern UInt32 XSKeyGetHID(UInt16 Index, byte[] pHID);

        [DllImport("XSKey", EntryPoint = "XSKeyGetLevel")]
        public static extern UInt32 XSKeyGetLevel(UInt16 Index, byte[] pLevel);

        [DllImport("XSKey", EntryPoint = "XSKeyGetType")]
        public static extern UInt32 XSKeyGetType(UInt16 Index, byte[] pType);

        [DllImport("XSKey", EntryPoint = "XSKeyGetVersion")]
        public static extern UInt32 XSKeyGetVersion(UInt16 Index, byte[] pVersion);

        [DllImport("XSKey", EntryPoint = "XSKeySetDeviceName")]
        public static extern UInt32 XSKeySetDeviceName(UInt16 Index, byte[] szName);

        [DllImport("XSKey", EntryPoint = "XSKeyGetDeviceName")]
        public static extern UInt32 XSKeyGetDeviceName(UInt16 Index, byte[] szName);

        [DllImport("XSKey", EntryPoint = "XSKeyUserLogon")]
        public static extern UInt32 XSKeyUserLogon(UInt16 Index, byte[] pPassWord);

        [DllImport("XSKey", EntryPoint = "XSKeyAdminLogon")]
        public static extern UInt32 XSKeyAdminLogon(UInt16 Index, byte[] pPassWord);

        [DllImport("XSKey", EntryPoint = "XSKeyLogoff")]
        public static extern UInt32 XSKeyLogoff(UInt16 Index);

        [DllImport("XSKey", EntryPoint = "XSKeySetUserPassWordAttempt")]
        public static extern UInt32 XSKeySetUserPassWordAttempt(UInt16 Index, Byte cAttempt);

        [DllImport("XSKey", EntryPoint = "XSKeySetAdminPassWordAttempt")]
        public static extern UInt32 XSKeySetAdminPassWordAttempt(UInt16 Index, Byte cAttempt);

        [DllImport("XSKey", EntryPoint = "XSKeyGetUserPassWordAttempt")]
        public static extern UInt32 XSKeyGetUserPassWordAttempt(UInt16 Index, ref Byte pcCurrentAttempt, ref Byte pcMaxAttempt);

        [DllImport("XSKey", EntryPoint = "XSKeyGetAdminPassWordAttempt")]
        public static extern UInt32 XSKeyGetAdminPassWordAttempt(UInt16 Index, ref Byte pcCurrentAttempt, ref Byte pcMaxAttempt);

        [DllImport("XSKey", EntryPoint = "XSKeySetUserPassword")]
        public static extern UInt32 XSKeySetUserPassword(UInt16 Index, byte[] pPassWord);

        [DllImport("XSKey", EntryPoint = "XSKeySetAdminPassword")]
        public static extern UInt32 XSKeySetAdminPassword(UInt16 Index, byte[] pPassWord);

        [DllImport("XSKey", EntryPoint = "XSKeySetSoftID")]
        public static extern UInt32 XSKeySetSoftID(UInt16 Index, byte[] pSoftID);

        [DllImport("XSKey", EntryPoint = "XSKeyGetSoftID")]
        public static extern UInt32 XSKeyGetSoftID(UInt16 Index, byte[] pSoftID);

        [DllImport("XSKey", EntryPoint = "XSKeyReadData")]
        public static extern UInt32 XSKeyReadData(UInt16 Index, UInt16 Addr, UInt16 Length, byte[] buffer);

        [DllImport("XSKey", EntryPoint = "XSKeyWriteData")]
        public static extern UInt32 XSKeyWriteData(UInt16 Index, UInt16 Addr, UInt16 Length, byte[] buffer);

        [DllImport("XSKey", EntryPoint = "XSKeyRandom")]
        public static extern UInt32 XSKeyRandom(UInt16 Index, ref UInt16 pwRandom1);

        [DllImport("XSKey", EntryPoint = "XSKeySetModule")]
        public static extern UInt32 XSKeySetModule(UInt16 Index, Byte cModuleIndex, UInt16 wValue);

        [DllImport("XSKey", EntryPoint = "XSKeyGetModule")]
        public static extern UInt32 XSKeyGetModule(UInt16 Index, Byte cModuleIndex, ref UInt16 pwValue);

        [DllImport("XSKey", EntryPoint = "XSKeyOperateModule")]
        public static extern UInt32 XSKeyOperateModule(UInt16 Index, Byte cModuleIndex, Byte bIsAdd);

        [DllImport("XSKey", EntryPoint = "XSKeyMD5")]
        public static extern UInt32 XSKeyMD5(UInt16 Index, UInt16 length, byte[] pText, byte[] pResult);

        [DllImport("XSKey", EntryPoint = "XSKeySetMD5Key")]
        public static extern UInt32 XSKeySetMD5Key(UInt16 Index, byte[] pMD5key);

        [DllImport("XSKey", EntryPoint = "XSKeyHmacMD5")]
        public static extern UInt32 XSKeyHmacMD5(UInt16 Index, UInt16 length, byte[] pText, byte[] pResult);

        [DllImport("XSKey", EntryPoint = "XSKeySHA1")]
        public static extern UInt32 XSKeySHA1(UInt16 Index, UInt16 length, byte[] pText, byte[] pResult);

        [DllImport("XSKey", EntryPoint = "XSKeySetSHA1Key")]
        public static extern UInt32 XSKeySetSHA1Key(UInt16 Index, byte[] pSHA1key);

        [DllImport("XSKey", EntryPoint = "XSKeyHmacSHA1")]
        public static extern UInt32 XSKeyHmacSHA1(UInt16 Index, UInt16 length, byte[] pText, byte[] pResult);
        /// <summary>
        /// Returns true only when the key at index 0 answers, both its IDs match, and logoff
        /// succeeds; it reads the IDs without logging on first.
        /// </summary>
        public bool keycheck()
        {
            UInt32 count = 0;
            UInt32 result;
            byte[] buffer=new byte[256];
            // Any exception from the native call, for example when the runtime cannot load
            // XSKey.dll, is mapped to status 1 so it takes the same recovery path as a returned 1.
            try
            {
                result = XSKeyFind(ref count);

            }
            catch
            {
                result = 1;

            }
            // Status 1, whether returned or mapped from an exception, gets one attempt to install
            // the library and retry; any other nonzero status goes straight to the failure below.
            if (result == 1)
            {
                //复制dll文件
            try
            {   //定义dll文件的源文件
                // MapPath needs a live HttpContext, so this only works during a request; outside
                // one the exception is caught and the check returns false.
                string fileName = HttpContext.Current.Server.MapPath("~/bin") + "\\XSKey.dll";
                //定义dll文件复制到系统盘
                string destFile = System.Environment.GetEnvironmentVariable("SystemRoot")+ "\\System32\\XSKey.dll";//拷贝到系统盘下的system32文件夹下
                // Overwrite is true, so an existing copy in System32 is replaced; if the copy
                // fails, for example without write permission, the catch returns false.
                File.Copy(fileName, destFile, true);
                //判断是否已经复制
                result = XSKeyFind(ref count);
            }
            catch
            {
                return false;
            }
            }
            // This test covers both the first enumeration and the retry after copying the library.
            if (result != 0)
            {
                //result是非零，表明XSKey没找到或找到但无法通信，有关错误代码的含义见XSKey.h
                return false;
            }
            // Each ID is read into an 8-byte buffer and decoded as ASCII, giving an 8-character
            // string; trailing zero bytes would stay in the string and make the comparison fail.
            buffer = new byte[8];
            result = XSKeyGetHID(0, buffer);
            if(result != 0)
            {
                return false;
            }
            string HID = System.Text.Encoding.ASCII.GetString(buffer);
            buffer = new byte[8];
            result = XSKeyGetSoftID(0,buffer);
            if (result != 0)
            {
                return false;
            }
            string SoftID = System.Text.Encoding.ASCII.GetString(buffer);
            // Both IDs must match exactly; either mismatch fails the check before logoff is
            // reached.
            if (HID!= "10001583"||SoftID != "FF000001")
            {
                return false;
            }
            // Logoff runs only after a successful match, and a nonzero status here still turns a
            // matched key into false.
            result = XSKeyLogoff(0);
            if (result != 0)
            {
                return false;
            }
            return true;
        }   
    }
}
