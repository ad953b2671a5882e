// Stand-in for the Windows Task Scheduler as the TaskScheduler package presents it (Microsoft.Win32.TaskScheduler):
// folders and tasks with weekly triggers, exec actions and an enabled flag, kept in tasks.json in the stand-in folder.
// Nothing runs the tasks. Folder and task names compare case-insensitively; paths start with \ (the root folder).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using WindowsApis;

namespace Microsoft.Win32.TaskScheduler
{
    /// <summary>
    /// The days of the week a weekly trigger fires on.
    /// </summary>
    [System.Flags]
    public enum DaysOfTheWeek : short
    {
        /// <summary>Sunday.</summary>
        Sunday = 0x1,

        /// <summary>Monday.</summary>
        Monday = 0x2,

        /// <summary>Tuesday.</summary>
        Tuesday = 0x4,

        /// <summary>Wednesday.</summary>
        Wednesday = 0x8,

        /// <summary>Thursday.</summary>
        Thursday = 0x10,

        /// <summary>Friday.</summary>
        Friday = 0x20,

        /// <summary>Saturday.</summary>
        Saturday = 0x40,
    }

    /// <summary>
    /// A connection to the Task Scheduler.
    /// </summary>
    public sealed class TaskService : System.IDisposable
    {
        /// <summary>
        /// The root folder, <c>\</c>.
        /// </summary>
        public TaskFolder RootFolder => new TaskFolder("\\");

        /// <summary>
        /// A folder by its path (e.g. <c>\Vendor\Product</c>); null when it does not exist.
        /// </summary>
        public TaskFolder GetFolder(string folderName)
        {
            var path = TaskStore.Use(false, store => TaskStore.FindFolder(store, TaskStore.Normalize(folderName)));
            return path == null ? null : new TaskFolder(path);
        }

        /// <summary>
        /// A registered task by its path (e.g. <c>\Vendor\Task</c>); null when it does not exist.
        /// </summary>
        public Task GetTask(string taskPath)
        {
            var path = TaskStore.Normalize(taskPath);
            path = TaskStore.Use(false, store => store.Tasks.Keys.FirstOrDefault(task => task.Equals(path, System.StringComparison.OrdinalIgnoreCase)));
            return path == null ? null : new Task(path);
        }

        /// <summary>
        /// A new, empty task definition to register.
        /// </summary>
        public TaskDefinition NewTask() => new TaskDefinition();

        /// <summary>
        /// Closes the connection; the stand-in keeps nothing open between operations.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A folder of tasks.
    /// </summary>
    public sealed class TaskFolder
    {
        internal TaskFolder(string path)
        {
            Path = path;
        }

        /// <summary>The folder's path.</summary>
        public string Path { get; }

        /// <summary>
        /// Creates a folder (and the folders on its path) below this one, or at the path given when it starts with <c>\</c>.
        /// </summary>
        /// <param name="subFolderName">The folder's name or path.</param>
        /// <exception cref="COMException">The folder exists.</exception>
        public TaskFolder CreateFolder(string subFolderName)
        {
            var path = TaskStore.Normalize(subFolderName.StartsWith('\\') ? subFolderName : Path + "\\" + subFolderName);
            var existing = TaskStore.Use(true, store =>
            {
                var found = TaskStore.FindFolder(store, path);
                for (var folder = path; found == null && folder != "\\"; folder = TaskStore.Parent(folder))
                {
                    if (TaskStore.FindFolder(store, folder) == null)
                    {
                        store.Folders.Add(folder);
                    }
                }

                return found;
            });
            if (existing != null)
            {
                throw new COMException("Cannot create a file when that file already exists.", unchecked((int)0x800700B7));
            }

            return new TaskFolder(path);
        }

        /// <summary>
        /// Registers <paramref name="definition"/> as the task <paramref name="path"/> in this folder, replacing a task of
        /// that name.
        /// </summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            System.ArgumentNullException.ThrowIfNull(definition);
            var taskPath = TaskStore.Normalize(Path + "\\" + path);
            var record = definition.ToRecord();
            TaskStore.Use(true, store => store.Tasks[taskPath] = record);
            return new Task(taskPath);
        }

        /// <summary>
        /// Deletes the task <paramref name="name"/> from this folder.
        /// </summary>
        /// <exception cref="FileNotFoundException">The task does not exist and <paramref name="exceptionOnNotExists"/> is set.</exception>
        public void DeleteTask(string name, bool exceptionOnNotExists)
        {
            var taskPath = TaskStore.Normalize(Path + "\\" + name);
            if (!TaskStore.Use(true, store => store.Tasks.Remove(taskPath)) && exceptionOnNotExists)
            {
                throw new FileNotFoundException("The system cannot find the file specified.", taskPath);
            }
        }
    }

    /// <summary>
    /// A registered task.
    /// </summary>
    public sealed class Task
    {
        // The task's path, its folder's path and its name.
        private readonly string _path;

        internal Task(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Whether the task is enabled.
        /// </summary>
        /// <exception cref="FileNotFoundException">The task has been deleted.</exception>
        public bool Enabled => Record(record => record.Enabled);

        /// <summary>
        /// The task's definition as registered.
        /// </summary>
        /// <exception cref="FileNotFoundException">The task has been deleted.</exception>
        public TaskDefinition Definition => Record(TaskDefinition.FromRecord);

        private TResult Record<TResult>(System.Func<TaskRecord, TResult> action) =>
            TaskStore.Use(false, store => store.Tasks.TryGetValue(_path, out var record)
                ? action(record)
                : throw new FileNotFoundException("The system cannot find the file specified.", _path));
    }

    /// <summary>
    /// What a task does and when.
    /// </summary>
    public sealed class TaskDefinition
    {
        internal TaskDefinition()
        {
        }

        /// <summary>When the task runs.</summary>
        public TaskDefinitionCollection<WeeklyTrigger> Triggers { get; } = new TaskDefinitionCollection<WeeklyTrigger>();

        /// <summary>What the task runs.</summary>
        public TaskDefinitionCollection<ExecAction> Actions { get; } = new TaskDefinitionCollection<ExecAction>();

        internal static TaskDefinition FromRecord(TaskRecord record)
        {
            var definition = new TaskDefinition();
            record.Triggers.ForEach(trigger => definition.Triggers.Add(new WeeklyTrigger(trigger.DaysOfWeek) { StartBoundary = trigger.StartBoundary }));
            record.Actions.ForEach(action => definition.Actions.Add(new ExecAction(action.Path, action.Arguments, action.WorkingDirectory)));
            return definition;
        }

        internal TaskRecord ToRecord() => new TaskRecord
        {
            Triggers = Triggers
                .Select(trigger => new TriggerRecord { StartBoundary = trigger.StartBoundary, DaysOfWeek = trigger.DaysOfWeek })
                .ToList(),
            Actions = Actions
                .Select(action => new ActionRecord { Path = action.Path, Arguments = action.Arguments, WorkingDirectory = action.WorkingDirectory })
                .ToList(),
        };
    }

    /// <summary>
    /// Fires on some days of every week.
    /// </summary>
    public sealed class WeeklyTrigger
    {
        /// <summary>
        /// Creates a trigger for <paramref name="daysOfWeek"/>.
        /// </summary>
        public WeeklyTrigger(DaysOfTheWeek daysOfWeek)
        {
            DaysOfWeek = daysOfWeek;
        }

        /// <summary>The first time the trigger fires; its time of day is the time it fires at.</summary>
        public System.DateTime StartBoundary { get; set; }

        /// <summary>The days the trigger fires on.</summary>
        public DaysOfTheWeek DaysOfWeek { get; }
    }

    /// <summary>
    /// Runs a program.
    /// </summary>
    public sealed class ExecAction
    {
        /// <summary>
        /// Creates an action that runs <paramref name="path"/> with <paramref name="arguments"/> in <paramref name="workingDirectory"/>.
        /// </summary>
        public ExecAction(string path, string arguments, string workingDirectory)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        internal string Path { get; }

        internal string Arguments { get; }

        internal string WorkingDirectory { get; }
    }

    /// <summary>
    /// A task definition's triggers or actions.
    /// </summary>
    public sealed class TaskDefinitionCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> _items = new List<T>();

        internal TaskDefinitionCollection()
        {
        }

        /// <summary>
        /// Adds a trigger or action and returns it.
        /// </summary>
        public T Add(T item)
        {
            _items.Add(item ?? throw new System.ArgumentNullException(nameof(item)));
            return item;
        }

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A stored task.</summary>
    internal sealed class TaskRecord
    {
        public bool Enabled { get; set; } = true;

        public List<TriggerRecord> Triggers { get; set; } = new List<TriggerRecord>();

        public List<ActionRecord> Actions { get; set; } = new List<ActionRecord>();
    }

    /// <summary>A stored weekly trigger.</summary>
    internal sealed class TriggerRecord
    {
        public System.DateTime StartBoundary { get; set; }

        public DaysOfTheWeek DaysOfWeek { get; set; }
    }

    /// <summary>A stored exec action.</summary>
    internal sealed class ActionRecord
    {
        public string Path { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }
    }

    /// <summary>
    /// tasks.json: the folders below the root and the tasks by path.
    /// </summary>
    internal sealed class TaskStore
    {
        public List<string> Folders { get; set; } = new List<string>();

        public NameMap<TaskRecord> Tasks { get; set; } = new NameMap<TaskRecord>();

        public static TResult Use<TResult>(bool write, System.Func<TaskStore, TResult> action) =>
            StateFile.Use("tasks.json", () => new TaskStore(), write, action);

        // The folder's path as stored, or null when it does not exist.
        public static string FindFolder(TaskStore store, string path) =>
            path == "\\" ? path : store.Folders.FirstOrDefault(folder => folder.Equals(path, System.StringComparison.OrdinalIgnoreCase));

        // A path with one leading \ and no empty parts; \ alone is the root.
        public static string Normalize(string path) =>
            "\\" + string.Join("\\", (path ?? string.Empty).Split('\\', System.StringSplitOptions.RemoveEmptyEntries));

        public static string Parent(string path) => Normalize(path.Substring(0, path.LastIndexOf('\\')));
    }
}
