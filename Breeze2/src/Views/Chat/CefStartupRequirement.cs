/*
 * Names the two browser startup conditions: shim bound and JavaScript calling init.
 */
using System.Windows;
using CefSharp;
using CefSharp.Wpf;
using Serilog;

namespace Breeze2.Views.Chat
{
    public enum CefStartupRequirement
    {
        ShimBound,
        JSCalledInit,
    }
}
