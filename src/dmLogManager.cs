/*
 * Collects each Error, Exception and Assert message with its stack trace. On request it opens a
 * mail draft containing them and then empties the buffer.
 */
using System;
using System.Text;
using UnityEngine;

// 에러 로그를 모아 두었다가 있으면 개발자에게 메일로 보낸다 (mailto).
public class dmLogManager : MonoBehaviour
{
    public static dmLogManager instance;
    const string mailAddress = "developer@example.com";

    private StringBuilder errorLog = new StringBuilder();

    void Awake()
    {
        instance = this;
        // Registered in Awake, so messages logged before Awake runs are not captured.
        Application.logMessageReceived += OnLogMessage;
    }

    void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Error && type != LogType.Exception && type != LogType.Assert) return;
        errorLog.Append('[').Append(type).Append("] ").Append(condition).Append('\n').Append(stackTrace);
    }

    public void SendDebugLogViaEmailIfThereIsError()
    {
        if (errorLog.Length == 0) return;
        string subject = "[" + Application.version + "] error log";
        // Both parts are percent-escaped so that newlines and stack traces survive inside the
        // mailto URL.
        Application.OpenURL("mailto:" + mailAddress + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(errorLog.ToString()));
        errorLog.Length = 0;
    }
}
