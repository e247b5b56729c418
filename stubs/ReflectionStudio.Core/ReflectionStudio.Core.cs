// Stand-in for the third-party WPF library ReflectionStudio.Core, which no package registry
// serves: only the types and members that AB55 uses.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>A document that the report shell loads, hands its parameters to and shows.</summary>
    public class DocumentBase : UserControl
    {
        public string Title { get; set; }

        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}

namespace Labs.Filtering
{
    public class FilteringDataGrid : DataGrid
    {
    }
}

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType { Message, Completed }

    public static class Tracer
    {
        public static void Error(string message, Exception exception)
        {
            Trace.TraceError(message + Environment.NewLine + exception);
        }
    }

    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public void RaiseStatus(string message, StatusEventType type)
        {
            Trace.WriteLine(type + ": " + message);
        }
    }
}

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>Shows the wait cursor on the element until it is disposed.</summary>
    public class LongOperation : IDisposable
    {
        private readonly FrameworkElement element;
        private readonly Cursor cursor;

        public LongOperation(FrameworkElement element, string message)
        {
            this.element = element;
            cursor = element.Cursor;
            element.Cursor = Cursors.Wait;
        }

        public void Dispose()
        {
            element.Cursor = cursor;
        }
    }
}
