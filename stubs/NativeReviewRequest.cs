// Stand-in for the native OS review dialog plug-in (not the device service): no dialog is shown; each request is
// counted and printed.
using System;
using UnityEngine;

public static class NativeReviewRequest
{
    static NativeReviewRequest()
    {
        UnityHost.resetting += () => RequestCount = 0;
    }

    /// <summary>How many times a review was requested since the start (or the last UnityHost.Reset).</summary>
    public static int RequestCount { get; private set; }

    public static void RequestReview()
    {
        RequestCount++;
        Console.WriteLine("NativeReviewRequest: review requested (" + RequestCount + ")");
    }
}
