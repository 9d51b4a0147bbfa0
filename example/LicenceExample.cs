using System;

namespace Example
{
    public static class LicenceExample
    {
        public static int Run(string[] args) { return 0; }
    }
}
