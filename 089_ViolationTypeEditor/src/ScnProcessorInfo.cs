/*
 * Describes one scenario handler type found in a module file. The constructor creates a throwaway
 * instance of the type and keeps it only if it implements IPSScenario. The same instance, if it
 * also implements IPSScenarioPresentation, supplies the default code, name and description.
 * GetFromAssembly loads a module, builds one entry per qualifying type and returns them sorted by
 * their display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PSSDB;

namespace ViolationTypeEditor
{
    /// <summary>
    /// Информация об обработчике.
    /// </summary>
    public class ScnProcessorInfo
    {
        /// <summary>
        /// Файл модуля, в котором содержится обработчик.
        /// </summary>
        public string ModuleFile { get; private set; }
        /// <summary>
        /// Тип обработчика.
        /// </summary>
        public Type Type { get; private set; }
        /// <summary>
        /// Презентация.
        /// </summary>
        public IPSScenarioPresentation Presentation { get; private set; }

        /// <summary>
        /// Код по умолчанию.
        /// </summary>
        public int DefaultID
        {
            // A handler without a presentation reports code 0, and the two properties below report
            // empty strings.
            get { return Presentation != null ? Presentation.DefaultCode : 0; }
        }
        /// <summary>
        /// Имя по умолчанию.
        /// </summary>
        public string DefaultName
        {
            get { return Presentation != null ? Presentation.DefaultName : ""; }
        }
        /// <summary>
        /// Комментарий по умолчанию.
        /// </summary>
        public string DefaultComment
        {
            get { return Presentation != null ? Presentation.DefaultDescription : ""; }
        }

        /// <summary>
        /// Создает экземпляр класса.
        /// </summary>
        /// <param name="module_name">Файл, в котором содержится обработчик.</param>
        /// <param name="type">Тип обработчика.</param>
        /// <exception cref="System.ArgumentNullException"/>
        /// <exception cref="System.ArgumentOutOfRangeException"/>
        public ScnProcessorInfo(string module_name, Type type)
        {
            if (string.IsNullOrWhiteSpace(module_name)) throw new ArgumentOutOfRangeException("module_name");
            if (type == null) throw new ArgumentNullException("type");

            Object o;
            try
            {
                // This runs the type's parameterless constructor, so any side effects it has
                // happen here. A failure is reported only as an out-of-range argument, and the
                // original exception is dropped.
                o = Activator.CreateInstance(type);
            }
            catch
            {
                throw new ArgumentOutOfRangeException("type");
            }

            if (!(o is IPSScenario)) throw new ArgumentOutOfRangeException("type");

            ModuleFile = module_name;
            Type = type;
            // Presentation is null when the instance does not implement IPSScenarioPresentation.
            Presentation = o as IPSScenarioPresentation;
        }

        public bool Equals(string module_name, string type_name)
        {
            // Both parts are compared case-insensitively. The type part uses Type.ToString(),
            // which gives the namespace-qualified name, so a bare class name will not match.
            return ModuleFile.Equals(module_name, StringComparison.InvariantCultureIgnoreCase) &&
                Type.ToString().Equals(type_name, StringComparison.InvariantCultureIgnoreCase);
        }

        public override string ToString()
        {
            // A type named SpeedCheck whose presentation name is Speeding shows as "SpeedCheck:
            // Speeding". Without a presentation it shows as "SpeedCheck: ".
            return Type.Name + ": " + DefaultName;
        }

        

        /// <summary>
        /// Инициализирует информацией из сборки.
        /// </summary>
        /// <param name="module_file">Имя сборки.</param>
        public static ScnProcessorInfo[] GetFromAssembly(string module_file)
        {
            var ass = Assembly.LoadFrom(module_file);
            var list = new List<ScnProcessorInfo>();
            foreach (var t in ass.GetTypes())
            {
                // GetInterface matches by simple name. A type qualifies only if it is concrete and
                // has a public parameterless constructor, which the instance creation needs.
                if (t.GetInterface("IPSScenario") != null && !t.IsAbstract && 
                    t.GetConstructor(Type.EmptyTypes) != null)
                {
                    // If one qualifying type's constructor throws, the exception leaves this
                    // method and no list is returned.
                    list.Add(new ScnProcessorInfo(module_file, t));
                }
            }
            // Entries are sorted by their display text, so they sort by class name first.
            return list.OrderBy((i) => i.ToString()).ToArray();
        }
    
    }
}
