using System;
using System.Runtime.InteropServices;

namespace LSClientAPI
{
    /// <summary>
    /// Assorted app types.
    ///
    /// These should be treated as the target of a #define and not have a reverse resolution function.
    /// </summary>
	public static class APP_TYPE 
	{
        /// <summary>
        /// Alrelia QA Wizard Pro.
        /// </summary>
		public const uint QAWP = 0x5d;
	}

    /// <summary>
    /// Assorted app versions.
    ///
    /// These should be treated as the target of a #define and not have a reverse resolution function.
    /// </summary>
    public static class APP_VERSION 
    {
        /// <summary>
        /// Alrelia QA Wizard Pro.
        /// </summary>
        public const uint QAWP = 0x100100;
    }

    /// <summary>
    /// Error codes returned by the License Server client library.
    /// </summary>
    internal enum ErrorCodes : int
    {
        /// <summary>
        /// These values mirror the integer codes returned by the native client library, and zero
        /// means success. The exception subclasses below pass the same numbers as literals, so
        /// changing a value here means changing the matching subclass constructor as well.
        /// </summary>
        LSCLIENT_INVALIDARGS = 1,
        LSCLIENT_OUTOFMEMORY = 2,
        LSCLIENT_UNSUPPORTEDDB = 3,
        LSCLIENT_GENERALERROR = 4,
        LSCLIENT_INITSOCKET = 5,
        LSCLIENT_CONVERSION = 6,
        LSCLIENT_RESTARTSERVER = 7,
        LSCLIENT_ALREADYLOGGEDIN = 8,
        LSCLIENT_NOTALLOWED = 9,
        LSCLIENT_BADPASSWORD = 10,
        LSCLIENT_SERVERDBERROR = 11,
        LSCLIENT_VERSIONMISMATCH = 12,
        LSCLIENT_CONNECT = 13,
        LSCLIENT_SENDFAILED = 14,
        LSCLIENT_INVALIDREQUEST = 15,
        LSCLIENT_NOREQUEST = 16,
        LSCLIENT_RECEIVERESPONSE = 17,
        LSCLIENT_INCORRECTRESPONSE = 18,
        LSCLIENT_NORESPONSE = 19,
        LSCLIENT_NOSOCKET = 20,
        LSCLIENT_SOCKETINITIALIZE = 21,
        LSCLIENT_SOCKETCREATE = 22,
        LSCLIENT_SOCKETCONNECT = 23,
        LSCLIENT_NOCONNECTION = 24,
        LSCLIENT_NOLICENSE = 25,
        LSCLIENT_UNKNOWNUSER = 26,
        LSCLIENT_INACTIVEUSER = 27,
        LSCLIENT_NOTINITIALIZED = 28,
        LSCLIENT_PASSWORDCHANGEREQUIRED = 29,
    }

    /// <summary>
    /// Helper class for calling the License Server API.
    /// </summary>
    internal class LSClientAPICore 
    {
        /// <summary>
        /// License Server client library.
        /// </summary>
        internal const string lsClientCoreLib = "lsclient.dll";

        /// <summary>
        /// Create a new client session.
        /// </summary>
        /// <param name="clientHandle">On success, contains the new session handle.</param>
        /// <param name="lsHost">The name of the host running License Server.</param>
        /// <param name="lsPort">The port on which License Server is listening.</param>
        /// <param name="lsPassword">The License Server password (the Communications password in the License Server GUI).</param>
        /// <param name="appType">The application type of the product.</param>
        /// <param name="version">The application version number.</param>
        /// <param name="serverUUID">The UUID of the server to connect to, optional.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateLSClient(
                                 out IntPtr clientHandle,
                                 [MarshalAs(UnmanagedType.LPStr)] string lsHost,
                                 int lsPort,
                                 [MarshalAs(UnmanagedType.LPStr)] string lsPassword,
                                 uint appType,
                                 uint version,
                                 [MarshalAs(UnmanagedType.LPStr)] string serverUUID);

        /// <summary>
        /// Destroy a client session.
        /// </summary>
        /// <param name="clientHandle">The session handle to destroy.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int DestroyLSClient(IntPtr clientHandle);

        /// <summary>
        /// Perform standard startup steps.
        /// This will attempt to connect and start up the session by retrieving any existing license 
        /// and login credentials.  If the credentials do not exist, it will create and store them.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="rdbmsXML">XML describing the backend RDBMS database.</param>
        /// <param name="appListenPort">The product's listening port.</param>
        /// <param name="serviceTarget">This will be populated with the XML describing how the client should route requests.  Specifically whether to send requests to the License Server, send it to the application server API's, or operate in stand alone mode.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientProductStartup(IntPtr clientHandle, 
                                                        [MarshalAs(UnmanagedType.LPStr)] string rdbmsXML, 
                                                        uint appListenPort, 
                                                        ref IntPtr serviceTarget);

        /// <summary>
        /// Update the License Server with the latest product or database information.  This should be called after adding, removing or
        /// modifying database info.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="rdbmsXML">XML describing the backend RDBMS database.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientProductUpdate(IntPtr clientHandle, 
                                                       [MarshalAs(UnmanagedType.LPStr)] string rdbmsXML);

        /// <summary>
        /// Update the License Server with the product shutting down.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientProductShutdown(IntPtr clientHandle);

        /// <summary>
        /// Check if the product had a valid License Server session open.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientIsLicensePresent(IntPtr clientHandle);

        /// <summary>
        /// Retrieve XML describing the License Server server, including all licensing info and host info.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="serverXML">Contains XML describing the server after the call on success and should be released with CoTaskMemFree().</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientGetServerInfo(IntPtr clientHandle, 
                                                       out IntPtr serverXML);

        /// <summary>
        /// Add an additional serial number.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="serialNumber">The serial number to add.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientAddSerialNumber(IntPtr clientHandle,
                                                         [MarshalAs(UnmanagedType.LPStr)] string serialNumber);

        /// <summary>
        /// Verify a given username/password.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="username">The username to verify.</param>
        /// <param name="password">The password to verify.</param>
        /// <returns>Returns zero on success, nonzero on failure (wrong password, inactive user, password expired, disabled performance license, etc.</returns>
        [DllImport(lsClientCoreLib, 
           CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientVerifyCredentials(IntPtr clientHandle,
                                                           [MarshalAs(UnmanagedType.LPStr)] string username,
                                                           [MarshalAs(UnmanagedType.LPStr)] string password);

        /// <summary>
        /// Verify a given set of single sign-on credentials.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="credentialsBuffer">The credentials to verify.</param>
        /// <param name="credentialsLen">The length of the credentials buffer.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, 
            CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientVerifySSOCredentials(IntPtr clientHandle,
                                                              [MarshalAs(UnmanagedType.LPArray)] byte[] credentialsBuffer,
                                                              int credentialsLen);

        /// <summary>
        /// Start a performance license session for the product.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="username">The username to start the session for</param>
        /// <param name="minAuthLevel">The minimum authlevel the user needs.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, 
            CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientAuthorizeUser(IntPtr clientHandle,
                                                       [MarshalAs(UnmanagedType.LPStr)] string username, 
                                                       int minAuthLevel);

        /// <summary>
        /// Get last error message.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <returns>Returns string pointer to native string on success. System now owns the string.</returns>
        [DllImport(lsClientCoreLib,
          CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr LSClientLastError(IntPtr clientHandle);

        /// <summary>
        /// Get the string corresponding to a given LSClient error code.
        /// </summary>
        /// <param name="errorCode">The error code to look up.</param>
        /// <returns>Returns a pointer to the native string.  Do not free this string.</returns>
        [DllImport(lsClientCoreLib, 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr LSClientErrorText(int		errorCode);

        /// <summary>
        /// Frees a string previously returned by these library functions.  
        /// </summary>
        /// <param name="str">STR to free.  str is invalid after the call.</param>
        [DllImport(lsClientCoreLib, 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void LSClientFreeString(IntPtr str);

        /// <summary>
        /// Check if the session is compatible with the given version.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="versionRequested">The version number to check against.</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, 
                   CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientIsVersionCompatible(IntPtr clientHandle, int versionRequested);        

        /// <summary>
        /// Get a string representation of the LSClient server version.
        /// </summary>
        /// <param name="clientHandle">The session handle to use.</param>
        /// <param name="versionString">Will contain version on success and should be released with CoTaskMemFree().</param>
        /// <returns>Returns zero on success, nonzero on failure.</returns>
        [DllImport(lsClientCoreLib, 
            CallingConvention=CallingConvention.Cdecl)]
        public static extern int LSClientGetLSVersionString(IntPtr clientHandle,
                                                            out IntPtr versionString);
    }

    /// <summary>
    /// Defines an exception class to represent License Server API errors.
    /// </summary>
	public class LSClientAPIException : ApplicationException
	{
        /// <summary>
        /// Every constructor shown assigns this field, so the initial value of 24 only documents
        /// the intended fallback and is never seen by callers.
        /// </summary>
        private int errorCode = 24; // 24 - LSCLIENT_NOCONNECTION (General default for .net)

        /// <summary>
        /// Construct an LSClientAPIException from an LSCLIENT_ error code.
        /// </summary>
        /// <param name="errorCode"></param>
		public LSClientAPIException(int errorCode) : base (GenerateErrorMessage(errorCode))
		{
			// The base constructor has already run by this point. That is why the message comes
			// from the static GenerateErrorMessage call in the initializer rather than from this
			// field.
			this.errorCode = errorCode;
		}

        /// <summary>
        /// Construct an LSClientAPIException from an inner exception.
        /// </summary>
        /// <param name="innerException"></param>
        /// <param name="errorCode"></param>
        public LSClientAPIException (int errorCode, Exception innerException) : base (GenerateErrorMessage(errorCode), innerException)
		{
			// Same order as the single-argument constructor: the message is built from the
			// argument before this field is set.
			this.errorCode = errorCode;
		}

        /// <summary>
        /// Construct an LSClientAPIException from serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
		public LSClientAPIException (System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{
			// The key must match the one written in GetObjectData exactly. GetInt32 throws if the
			// key is absent, so data serialized without it cannot be read back.
			this.errorCode = info.GetInt32 ("_errorCode");
		}

        /// <summary>
        /// Populates a SerializationInfo with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The SerializationInfo to populate with data.</param>
        /// <param name="context">The destination for this serialization</param>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context)
		{
			// The base call stores the message, inner exception and stack data first. This class
			// then adds only its own field.
			base.GetObjectData (info, context);
			// This key is read back by the serialization constructor, so the two strings must stay
			// identical.
			info.AddValue ("_errorCode", this.errorCode);
		}

        /// <summary>
        /// Gets the error code associated with the current instance.
        /// </summary>
		public int ErrorCode
		{
			get
			{
				// For subclasses this is the fixed number passed to base. For direct instances it
				// is whatever code the caller supplied, including codes the enum does not name.
				return errorCode;
			}
		}

        /// <summary>
        /// Convert an LSCLIENT_ error code into a more friendly message.
        /// </summary>
        /// <param name="errorCode">The LSCLIENT_* code to convert</param>
        /// <returns>Returns a friendly message for recognized errors or a generic message for otherwise unrecognized errors.</returns>
		public static string GenerateErrorMessage (int errorCode)
		{
			// Casting an int that is not a defined member is legal in C#. Such codes, and zero,
			// fall through to the default case rather than failing.
			switch ((ErrorCodes) errorCode)
			{
				case ErrorCodes.LSCLIENT_INVALIDARGS:
					return "";
				case ErrorCodes.LSCLIENT_OUTOFMEMORY:
					return "";
				case ErrorCodes.LSCLIENT_UNSUPPORTEDDB:
					// This text is shown for code 3, which is also the code carried by
					// UnsupportedDB.
					return "The License Server version is not supported by Alrelia ALM Reporting Platform.";
				case ErrorCodes.LSCLIENT_GENERALERROR:
					return "";
				case ErrorCodes.LSCLIENT_INITSOCKET:
					return "An error occurred initializing the socket.";
				case ErrorCodes.LSCLIENT_CONVERSION:
					return "The License Server database is being converted.";
				case ErrorCodes.LSCLIENT_RESTARTSERVER:
					return "The License Server server must be restarted.";
				case ErrorCodes.LSCLIENT_ALREADYLOGGEDIN:
					return "This client is already logged in.";
				case ErrorCodes.LSCLIENT_NOTALLOWED:
					return "This client is not allowed to log into License Server.";
				case ErrorCodes.LSCLIENT_BADPASSWORD:
					return "The License Server communication password is incorrect.";
				case ErrorCodes.LSCLIENT_SERVERDBERROR:
					return "The License Server database is corrupt.";
				case ErrorCodes.LSCLIENT_VERSIONMISMATCH:
					return "The License Server version does not support this version of the client.";
				case ErrorCodes.LSCLIENT_CONNECT:
					return "An error occurred while connecting to License Server.";
				case ErrorCodes.LSCLIENT_SENDFAILED:
					return "Failed to send request to License Server.";
				case ErrorCodes.LSCLIENT_INVALIDREQUEST:
					return "The request was invalid.";
				case ErrorCodes.LSCLIENT_NOREQUEST:
					return "No request was specified.";
				case ErrorCodes.LSCLIENT_RECEIVERESPONSE:
					return "An error occurred while receiving the response from License Server.";
				case ErrorCodes.LSCLIENT_INCORRECTRESPONSE:
					return "License Server returned an incorrect response.";
				case ErrorCodes.LSCLIENT_NORESPONSE:
					return "Licenes Server did not return a response.";
				case ErrorCodes.LSCLIENT_NOSOCKET:
					return "No socket is available to communicate with License Server.";
				case ErrorCodes.LSCLIENT_SOCKETINITIALIZE:
					return "Failed to initialize the socket.";
				case ErrorCodes.LSCLIENT_SOCKETCREATE:
					return "Failed to create the socket.";
				case ErrorCodes.LSCLIENT_SOCKETCONNECT:
					return "Failed to connect to License Server.";
				case ErrorCodes.LSCLIENT_NOCONNECTION:
					return "No connection has been established to License Server.";
				case ErrorCodes.LSCLIENT_NOLICENSE:
					return "No license is available on License Server for this product.";
				case ErrorCodes.LSCLIENT_UNKNOWNUSER:
					return "The License Server does not recognize the specified user.";
				case ErrorCodes.LSCLIENT_INACTIVEUSER:
					return "The specified user is inactive.";
				case ErrorCodes.LSCLIENT_NOTINITIALIZED:
					return "The License Server session is not initialized.";
                case ErrorCodes.LSCLIENT_PASSWORDCHANGEREQUIRED:
                    return "The user needs to change their password.";
                // This covers zero, negative numbers and any code above 29, so every int gets a
                // non-null message.
                default:
					return "An unknown error occurred.";
			};
		}

        /// <summary>
        /// Throw the appropriate LSClientAPIException-derived exception on a specified LSCLIENT_ error code.
        /// </summary>
        /// <param name="errorCode">The error code to check.</param>
        internal static void ThrowIfError (int errorCode)
        {
            // Callers pass the raw return value of a native call. Zero and unrecognized codes
            // reach the default case and return normally, so an unknown nonzero code is not
            // reported as an error here.
            switch ((ErrorCodes) errorCode)
            {
                // Codes 1, 2 and 4 map to standard framework exceptions rather than
                // LSClientAPIException. Handlers that catch only LSClientAPIException will not see
                // them, and their native code is not preserved.
                case ErrorCodes.LSCLIENT_INVALIDARGS:
                    throw new ArgumentException();

                case ErrorCodes.LSCLIENT_OUTOFMEMORY:
                    throw new OutOfMemoryException();

                case ErrorCodes.LSCLIENT_GENERALERROR:
                    // This is a plain ApplicationException. LSClientAPIException also derives from
                    // ApplicationException, so a catch for ApplicationException receives both this
                    // and all the typed errors.
                    throw new ApplicationException ("An unspecified error has occurred");

                case ErrorCodes.LSCLIENT_UNSUPPORTEDDB:
                    // From here on, each case throws the subclass whose constructor passes the
                    // same number. The resulting ErrorCode and message therefore match the code
                    // returned by the native call.
                    throw new UnsupportedDB ();

                case ErrorCodes.LSCLIENT_INITSOCKET:
                    throw new InitSocket();

                case ErrorCodes.LSCLIENT_CONVERSION:
                    throw new Conversion();

                case ErrorCodes.LSCLIENT_RESTARTSERVER:
                    throw new RestartServer();

                case ErrorCodes.LSCLIENT_ALREADYLOGGEDIN:
                    throw new AlreadyLoggedIn();

                case ErrorCodes.LSCLIENT_NOTALLOWED:
                    throw new NotAllowed();

                case ErrorCodes.LSCLIENT_BADPASSWORD:
                    throw new BadPassword();

                case ErrorCodes.LSCLIENT_SERVERDBERROR:
                    throw new ServerDBError();

                case ErrorCodes.LSCLIENT_VERSIONMISMATCH:
                    throw new VersionMismatch();

                case ErrorCodes.LSCLIENT_CONNECT:
                    throw new Connect();

                case ErrorCodes.LSCLIENT_SENDFAILED:
                    throw new SendFailed();

                case ErrorCodes.LSCLIENT_INVALIDREQUEST:
                    throw new InvalidRequest();

                case ErrorCodes.LSCLIENT_NOREQUEST:
                    throw new NoRequest();

                case ErrorCodes.LSCLIENT_RECEIVERESPONSE:
                    throw new ReceiveResponse();

                case ErrorCodes.LSCLIENT_INCORRECTRESPONSE:
                    throw new IncorrectResponse();

                case ErrorCodes.LSCLIENT_NORESPONSE:
                    throw new NoResponse();

                case ErrorCodes.LSCLIENT_NOSOCKET:
                    throw new NoSocket();

                case ErrorCodes.LSCLIENT_SOCKETINITIALIZE:
                    throw new SocketInitialize();

                case ErrorCodes.LSCLIENT_SOCKETCREATE:
                    throw new SocketCreate();

                case ErrorCodes.LSCLIENT_SOCKETCONNECT:
                    throw new SocketConnect();

                case ErrorCodes.LSCLIENT_NOCONNECTION:
                    throw new NoConnection();

                case ErrorCodes.LSCLIENT_NOLICENSE:
                    throw new NoLicense();

                case ErrorCodes.LSCLIENT_UNKNOWNUSER:
                    throw new UnknownUser();

                case ErrorCodes.LSCLIENT_INACTIVEUSER:
                    throw new InactiveUser();

                case ErrorCodes.LSCLIENT_NOTINITIALIZED:
                    throw new NotInitialized();

                case ErrorCodes.LSCLIENT_PASSWORDCHANGEREQUIRED:
                    throw new PasswordChangeRequired();

                // Returning without throwing is the success path for zero. It is also the path for
                // any code the switch does not list.
                default:
                    break;              
            }   
        }
	}

    #region LSCLIENT_* Exception Classes

    /// <summary>
    /// LSCLIENT_UNSUPPORTEDDB
    /// </summary>
    public class UnsupportedDB : LSClientAPIException
    {
        /// <summary>
        /// The constructor is internal so that outside code can catch and inspect these types but
        /// not create them. The literal must equal ErrorCodes.LSCLIENT_UNSUPPORTEDDB.
        /// </summary>
        internal UnsupportedDB():base(3){}
    }

    /// <summary>
    /// LSCLIENT_INITSOCKET
    /// </summary>
    public class InitSocket : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_INITSOCKET, which is 5.
        /// </summary>
        internal InitSocket():base(5){}
    }

    /// <summary>
    /// LSCLIENT_CONVERSION
    /// </summary>
    public class Conversion : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_CONVERSION, which is 6.
        /// </summary>
        internal Conversion():base(6){}
    }

    /// <summary>
    /// LSCLIENT_RESTARTSERVER
    /// </summary>
    public class RestartServer : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_RESTARTSERVER, which is 7.
        /// </summary>
        internal RestartServer():base(7){}
    }

    /// <summary>
    /// LSCLIENT_ALREADYLOGGEDIN
    /// </summary>
    public class AlreadyLoggedIn : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_ALREADYLOGGEDIN, which is 8.
        /// </summary>
        internal AlreadyLoggedIn():base(8){}
    }

    /// <summary>
    /// LSCLIENT_NOTALLOWED
    /// </summary>
    public class NotAllowed : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_NOTALLOWED, which is 9.
        /// </summary>
        internal NotAllowed():base(9){}
    }

    /// <summary>
    /// LSCLIENT_BADPASSWORD
    /// </summary>
    public class BadPassword : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_BADPASSWORD, which is 10. Its message refers
        /// to the communication password given when the session is created.
        /// </summary>
        internal BadPassword():base(10){}
    }

    /// <summary>
    /// LSCLIENT_SERVERDBERROR
    /// </summary>
    public class ServerDBError : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_SERVERDBERROR, which is 11.
        /// </summary>
        internal ServerDBError():base(11){}
    }

    /// <summary>
    /// LSCLIENT_VERSIONMISMATCH
    /// </summary>
    public class VersionMismatch : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_VERSIONMISMATCH, which is 12.
        /// </summary>
        internal VersionMismatch():base(12){}
    }

    /// <summary>
    /// LSCLIENT_CONNECT
    /// </summary>
    public class Connect : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_CONNECT, which is 13.
        /// </summary>
        internal Connect():base(13){}
    }

    /// <summary>
    /// LSCLIENT_SENDFAILED
    /// </summary>
    public class SendFailed : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_SENDFAILED, which is 14.
        /// </summary>
        internal SendFailed():base(14){}
    }

    /// <summary>
    /// LSCLIENT_INVALIDREQUEST
    /// </summary>
    public class InvalidRequest : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_INVALIDREQUEST, which is 15.
        /// </summary>
        internal InvalidRequest():base(15){}
    }

    /// <summary>
    /// LSCLIENT_NOREQUEST
    /// </summary>
    public class NoRequest : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_NOREQUEST, which is 16.
        /// </summary>
        internal NoRequest():base(16){}
    }

    /// <summary>
    /// LSCLIENT_RECEIVERESPONSE
    /// </summary>
    public class ReceiveResponse : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_RECEIVERESPONSE, which is 17.
        /// </summary>
        internal ReceiveResponse():base(17){}
    }

    /// <summary>
    /// LSCLIENT_INCORRECTRESPONSE
    /// </summary>
    public class IncorrectResponse : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_INCORRECTRESPONSE, which is 18.
        /// </summary>
        internal IncorrectResponse():base(18){}
    }

    /// <summary>
    /// LSCLIENT_NORESPONSE
    /// </summary>
    public class NoResponse : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_NORESPONSE, which is 19.
        /// </summary>
        internal NoResponse():base(19){}
    }

    /// <summary>
    /// LSCLIENT_NOSOCKET
    /// </summary>
    public class NoSocket : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_NOSOCKET, which is 20.
        /// </summary>
        internal NoSocket():base(20){}
    }

    /// <summary>
    /// LSCLIENT_SOCKETINITIALIZE
    /// </summary>
    public class SocketInitialize : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_SOCKETINITIALIZE, which is 21.
        /// </summary>
        internal SocketInitialize():base(21){}
    }

    /// <summary>
    /// LSCLIENT_SOCKETCREATE
    /// </summary>
    public class SocketCreate : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_SOCKETCREATE, which is 22.
        /// </summary>
        internal SocketCreate():base(22){}
    }

    /// <summary>
    /// LSCLIENT_SOCKETCONNECT
    /// </summary>
    public class SocketConnect : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_SOCKETCONNECT, which is 23.
        /// </summary>
        internal SocketConnect():base(23){}
    }

    /// <summary>
    /// LSCLIENT_NOCONNECTION
    /// </summary>
    public class NoConnection : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_NOCONNECTION, which is 24. This is the same
        /// number the base class field starts with.
        /// </summary>
        internal NoConnection():base(24){}
    }

    /// <summary>
    /// LSCLIENT_NOLICENSE
    /// </summary>
    public class NoLicense : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_NOLICENSE, which is 25.
        /// </summary>
        internal NoLicense():base(25){}
    }

    /// <summary>
    /// LSCLIENT_UNKNOWNUSER
    /// </summary>
    public class UnknownUser : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_UNKNOWNUSER, which is 26.
        /// </summary>
        internal UnknownUser():base(26){}
    }

    /// <summary>
    /// LSCLIENT_INACTIVEUSER
    /// </summary>
    public class InactiveUser : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_INACTIVEUSER, which is 27.
        /// </summary>
        internal InactiveUser():base(27){}
    }

    /// <summary>
    /// LSCLIENT_NOTINITIALIZED
    /// </summary>
    public class NotInitialized : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_NOTINITIALIZED, which is 28.
        /// </summary>
        internal NotInitialized():base(28){}
    }

    /// <summary>
    /// LSCLIENT_PASSWORDCHANGEREQUIRED
    /// </summary>
    public class PasswordChangeRequired : LSClientAPIException
    {
        /// <summary>
        /// The literal must equal ErrorCodes.LSCLIENT_PASSWORDCHANGEREQUIRED, which is 29. This is
        /// the highest code the switches recognize.
        /// </summary>
        internal PasswordChangeRequired():base(29){}
    }

    #endregion
}
