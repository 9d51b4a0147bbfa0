/*
 * Tests the licence client wrapper against a licence library whose every request is refused. Each
 * test creates a client for localhost in a using block and checks which calls return false and
 * which throw a typed LSClientAPIException with its code. The last two tests call the non-public
 * static LSClientAPIException.ThrowIfError through reflection, to check how each numeric code is
 * turned into an exception.
 */
using System;
using System.Reflection;
using LSClientAPI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence client through its wrapper and the stand-in library in stubs/lsclient, a
    /// licence server that always refuses.
    /// </summary>
    public class LSClientAPITests
    {
        private static LSClientAPI.LSClientAPI NewClient()
        {
            return new LSClientAPI.LSClientAPI("localhost", 5000, "", APP_TYPE.QAWP, APP_VERSION.QAWP, null, 0);
        }

        [Fact]
        public void SessionStartsUpWithoutLicenceAndShutsDown()
        {
            using (LSClientAPI.LSClientAPI client = NewClient())
            {
                // A refused startup throws NoLicense carrying code 25; the update after it is
                // refused the same way, and shutdown still completes without throwing.
                Assert.Equal(25, Assert.Throws<NoLicense>(() => client.ProductStartup("")).ErrorCode);
                Assert.Throws<NoLicense>(() => client.ProductUpdate(""));
                client.ProductShutdown();
            }
        }

        [Fact]
        public void RefusedLoginsAnswerFalse()
        {
            using (LSClientAPI.LSClientAPI client = NewClient())
            {
                // A refused login comes back as false rather than as an exception, unlike the
                // errors in the test below.
                Assert.False(client.AuthenticateUser("user", "password"));
                Assert.False(client.AuthenticateSSO(new byte[16]));
            }
        }

        [Fact]
        public void ServerVersionIsIncompatibleAndItsStringRefused()
        {
            using (LSClientAPI.LSClientAPI client = NewClient())
            {
                Assert.False(client.IsVersionCompatible((int)APP_VERSION.QAWP));
                // The version string call throws NoConnection with code 24 instead of returning
                // text.
                Assert.Equal(24, Assert.Throws<NoConnection>(() => client.getLSVersionString()).ErrorCode);
            }
        }

        [Fact]
        public void OtherErrorsThrowInsteadOfAnsweringFalse()
        {
            // Dispose clears the handle, so the stand-in answers every later call with
            // LSCLIENT_NOTINITIALIZED (28); a second Dispose does not destroy it again.
            LSClientAPI.LSClientAPI client = NewClient();
            client.Dispose();
            client.Dispose();
            Assert.Throws<NotInitialized>(() => client.AuthenticateUser("user", "password"));
            Assert.Throws<NotInitialized>(() => client.AuthenticateSSO(new byte[16]));
            Assert.Throws<NotInitialized>(() => client.IsVersionCompatible((int)APP_VERSION.QAWP));
        }

        [Fact]
        public void EachLicenceErrorCodeThrowsTheExceptionCarryingIt()
        {
            // Codes 3 to 29 map to licence exceptions. Code 4 is left out because it maps to
            // ApplicationException, as the next test checks.
            for (int code = 3; code <= 29; code++)
            {
                if (code == 4)
                    continue;
                LSClientAPIException e = Assert.IsAssignableFrom<LSClientAPIException>(ThrowIfError(code));
                Assert.Equal(code, e.ErrorCode);
                Assert.Equal(LSClientAPIException.GenerateErrorMessage(code), e.Message);
                // Every code in the range has its own message, so none falls back to the generic
                // text.
                Assert.NotEqual("An unknown error occurred.", e.Message);
            }
        }

        [Fact]
        public void GeneralCodesThrowFrameworkExceptionsAndOthersCountAsSuccess()
        {
            Assert.IsType<ArgumentException>(ThrowIfError(1));
            Assert.IsType<OutOfMemoryException>(ThrowIfError(2));
            Assert.IsType<ApplicationException>(ThrowIfError(4));
            Assert.Null(ThrowIfError(0));
            Assert.Null(ThrowIfError(-1));
            // 0 means success, and codes outside the known range, such as -1 and 30, are treated
            // as success too, so no exception is thrown.
            Assert.Null(ThrowIfError(30));
        }

        private static Exception ThrowIfError(int code)
        {
            // ThrowIfError is static and non-public, so it is found with BindingFlags and invoked
            // through reflection.
            MethodInfo throwIfError = typeof(LSClientAPIException).GetMethod("ThrowIfError",
                BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                throwIfError.Invoke(null, new object[] { code });
                return null;
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps any exception thrown inside the invoked method in
                // TargetInvocationException, so the inner exception is the one ThrowIfError
                // actually threw.
                return e.InnerException;
            }
        }
    }
}
