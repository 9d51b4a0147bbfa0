using System;
using System.Runtime.InteropServices;

namespace LSClientAPI
{
    /// <summary>
    /// LSClient is the main .NET wrapper class for the LSClient C API.
    /// </summary>
    public class LSClientAPI : IDisposable
    {
        private IntPtr m_lsClientHandle;
        private uint m_listeningPort;

        public LSClientAPI(string lsAddress, int lsPort, string lsPassword,
            uint appType, uint appVersion, string serverUUID, int listeningPort)
        {
            m_lsClientHandle = IntPtr.Zero;
            int err = LSClientAPICore.CreateLSClient(out m_lsClientHandle, lsAddress,
                lsPort, lsPassword, appType, appVersion, serverUUID);

            LSClientAPIException.ThrowIfError(err);
            // The unchecked cast keeps the bit pattern, so -1 becomes 4294967295. The port is
            // stored only after the client was created without error.
            m_listeningPort = (uint)listeningPort;
        }

        /// <summary>
        /// ProductStartup method handles all of the communications with the License Server
        /// to request the proper product licenses associated with the authenticated application.
        /// </summary>
        public string ProductStartup(string rdbmsXML)
        {
            IntPtr productLicenseXML = new IntPtr(0);
            int err = LSClientAPICore.LSClientProductStartup(m_lsClientHandle, rdbmsXML, m_listeningPort,
                ref productLicenseXML);

            // This runs before the pointer is read, so a failed call throws without reaching
            // PtrToStringAnsi or LSClientFreeString.
            LSClientAPIException.ThrowIfError(err);

            // De-marshall the copy of the productXML from unmanaged to managed memory
            string returnProductXML = Marshal.PtrToStringAnsi(productLicenseXML);

            // Free the productXML within an unmanagaed memory block
            LSClientAPICore.LSClientFreeString(productLicenseXML);
            
            // The native buffer is already freed, so only this managed copy stays valid.
            return returnProductXML;
        }


        /// <summary>
        /// ProductUpdate method that handles the communications with the License Server
        /// to update the application's RDBMS XML file and within the LSClient persistent storage.
        /// </summary>
        public void ProductUpdate(string rdbmsXML)
        {
            int err = LSClientAPICore.LSClientProductUpdate(m_lsClientHandle, rdbmsXML);

            LSClientAPIException.ThrowIfError(err);
        }

        /// <summary>
        /// ProductShutdown method handles all of the communications with the License Server
        /// to return all checked out product licenses.
        /// </summary>
        public void ProductShutdown()
        {
            int err = LSClientAPICore.LSClientProductShutdown(m_lsClientHandle);

            LSClientAPIException.ThrowIfError(err);
        }

        public bool AuthenticateUser(string username, string password)
        {
            int err = LSClientAPICore.LSClientVerifyCredentials(m_lsClientHandle,
                    username, password);
            
            // Zero and negative codes both count as success. Only positive codes are treated as
            // errors.
            if (err > 0)
            {
                // Invalid_Credentials, Username_Not_Found, Password_Mismatch
                if ((err == 10) || (err == 26) || (err == 27))
                    return false; // Don't throw an exception if invalid username/password

                // Any other positive code, such as a connection failure, throws instead of being
                // reported as a rejected login.
                LSClientAPIException.ThrowIfError(err);
            }

            return true; // Successful authorization
        }


        /// <summary>
        /// Authenticates a user by inspecting the given SSO credentials
        /// </summary>
        /// <param name="credentials">buffer containing the encrypted credentials data block</param>
        public bool AuthenticateSSO(byte[] credentials)
        {
            int err;
            // A null array throws a NullReferenceException in GetLength before the native call.
            // The length passed is the byte count, so a 256-byte block sends 256.
            err = LSClientAPICore.LSClientVerifySSOCredentials(m_lsClientHandle,
                     credentials,
                     credentials.GetLength(0));

            // The same rule as AuthenticateUser: codes 10, 26 and 27 mean rejected credentials and
            // return false, other positive codes throw, and everything else returns true.
            if (err > 0)
            {
                // Invalid_Credentials, Username_Not_Found, Password_Mismatch
                if ((err == 10) || (err == 26) || (err == 27))
                    return false; // Don't throw an exception if invalid username/password

                LSClientAPIException.ThrowIfError(err);
            }

            return true; // Successful authorization
        }

        /// <summary>
        /// Need IDispose interface so application can use using( ) block
        /// This will call internal Dispose(bool) function to call DestroyLSClient()
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Free any unmanaged resources in this instance.
            if (m_lsClientHandle != IntPtr.Zero)
            {
                LSClientAPICore.DestroyLSClient(m_lsClientHandle);
                // Clearing the handle makes a second Dispose, or the finalizer, skip
                // DestroyLSClient.
                m_lsClientHandle = IntPtr.Zero;
            }

            // Call SuppressFinalize in case a subclass implements a finalizer.
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        ~LSClientAPI()
        {
            // Passing false keeps GC.SuppressFinalize from being called while finalizing.
            Dispose(false);
        }

        public bool IsVersionCompatible(int versionRequested)
        {
            bool versionCompatible = true;
            int err = LSClientAPICore.LSClientIsVersionCompatible(m_lsClientHandle,
                versionRequested);

            // LSClientIsVersionCompatible will set error value to Version_Mismatch if the LS is the Invalid version.
            if (err > 0)
            {
                // Only code 3 is turned into a false result. Every other positive code still
                // throws.
                if (3 == err)
                {
                    versionCompatible = false;
                }
                else
                {
                    LSClientAPIException.ThrowIfError(err);
                }
            }

            return versionCompatible;
        }

        /// <summary>
        /// Get the major and minor version numbers of the License Server
        /// </summary>
        /// <returns>a string that specifies the major and minor version of the
        /// License Server (e.g., "3.51")</returns>
        public string getLSVersionString()
        {
            IntPtr LSServerVersion = new IntPtr(0);
            int err = LSClientAPICore.LSClientGetLSVersionString(m_lsClientHandle, out LSServerVersion);

            LSClientAPIException.ThrowIfError(err);

            // De-marshall the copy of the LSVersion from unmanaged to managed memory
            string LSVersion = Marshal.PtrToStringAnsi(LSServerVersion);

            // Free the LSVersion memory within an unmanagaed memory block
            LSClientAPICore.LSClientFreeString(LSServerVersion);

            return LSVersion;
        }
    }
}
