/*
 * Static fields shared process-wide; views read EmDatabase for company and year.
 */
using System;
using Em;
using EvriRio;

namespace WebServer {
    class WebServerApp {
        public static QuarofenEnvironment Environment;
        public static EmDatabase EmDatabase;
    }
}
