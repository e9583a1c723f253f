/*
 * Action holding an exception in Ocr, an untyped argument and a wait-for-calls-ended flag.
 */
using System;

namespace Breeze2.Controller.Actions
{
    public class OcrAction : ActionBase
    {
        public bool WaitForCallsEnded { get; set; }
        public Exception Ocr { get; set; }
        public object Arg { get; set; }
    }
}
