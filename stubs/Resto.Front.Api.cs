// Stand-in for the POS host's API (Resto.Front.Api), which no registry serves: only the members
// the plug-in calls, plus HostLog and HostOperations, the host's side that the example and the
// tests set into PluginContext. The host checks the licence attribute; nothing here does.
using System;
using System.IO;

namespace Resto.Front.Api
{
    /// <summary>
    /// HostLog writes each message as one line prefixed INFO, WARN or ERROR to its TextWriter,
    /// adding the exception text for the two-argument Error, and HostOperations returns the
    /// terminal, group and restaurant it was built with, any of which may be null.
    /// </summary>
    public interface IFrontPlugin : IDisposable { }

    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();
        TerminalsGroup GetHostTerminalsGroup();
        Restaurant GetHostRestaurant();
    }

    public class Terminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class TerminalsGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class Restaurant
    {
        public string Name { get; set; }
        public string DepartmentCode { get; set; }
        public string CompanyName { get; set; }
        public Guid DepartmentId { get; set; }
    }

    public class HostLog : ILog
    {
        private readonly TextWriter _writer;

        public HostLog(TextWriter writer)
        {
            _writer = writer;
        }

        public void Info(string message) => _writer.WriteLine("INFO " + message);
        public void Warn(string message) => _writer.WriteLine("WARN " + message);
        public void Error(string message) => _writer.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => _writer.WriteLine("ERROR " + message + " " + exception);
    }

    public class HostOperations : IOperationService
    {
        private readonly Terminal _terminal;
        private readonly TerminalsGroup _terminalsGroup;
        private readonly Restaurant _restaurant;

        public HostOperations(Terminal terminal, TerminalsGroup terminalsGroup, Restaurant restaurant)
        {
            _terminal = terminal;
            _terminalsGroup = terminalsGroup;
            _restaurant = restaurant;
        }

        public Terminal GetHostTerminal() => _terminal;
        public TerminalsGroup GetHostTerminalsGroup() => _terminalsGroup;
        public Restaurant GetHostRestaurant() => _restaurant;
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { }
    }
}
