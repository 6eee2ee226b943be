using PS3Intrf;
using PSBase;
using PSServerIntrf;
using System;
using System.Collections.Generic;

namespace PSServerBase
{
    /// <summary>
    /// Базовый абстрактный класс графа фильтров.
    /// </summary>
    public abstract class PSAbstractGraphBuilder : PSFilterGraph
    {
        /// <summary>
        /// Специфичное для графа поле - 
        /// признак необходимости сохранения на диск пакетов, прошедших
        /// через этот граф.
        /// </summary>
        [PSObjectConfigField]
        public bool LogPackets { get; set; }

        /// <summary>
        /// Признак запуска тестовых сценариев, прикрепленных к графу
        /// при инициализации.
        /// </summary>
        [PSObjectConfigField(false)]
        public bool RunScenarios { get; set; }

        /// <summary>
        /// Источники пакетов (должен быть минимум один).
        /// </summary>
        [PSObjectConfigField(true)]
        public List<IPSSourceFilter> Sources { get; private set; }

        /// <summary>
        /// Transformers applied to packets from Sources; unlike Sources, the shown code places no
        /// minimum on this list and it may stay empty.
        /// </summary>
        [PSObjectConfigField(true)]
        public List<IPSTransformFilter> Transformers { get; private set; }

        /// <summary>
        /// Вместо IP-адресов в обработке используются имена IPIdent.
        /// </summary>
        [PSObjectConfigField(false)]
        public bool UseIPIdentMap { get; set; }

        /// <summary>
        /// Конструктор графа
        /// </summary>
        /// <param name="name">Имя графа</param>
        public PSAbstractGraphBuilder(string name)
            : base(name)
        {
            LogPackets = false;
            // Scenarios run by default, while LogPackets and UseIPIdentMap start off; a
            // configuration that omits these fields gets these values.
            RunScenarios = true;
            // Both lists are created here and have private setters, so they are never null and
            // callers fill them in place rather than replacing them.
            Sources = new List<IPSSourceFilter>();
            Transformers = new List<IPSTransformFilter>();
            UseIPIdentMap = false;
        }

    }

    /// <summary>
    /// Заглушка графа.
    /// Нужна только для утилиты создания конфигурации PSServerCfg.
    /// </summary>
    public sealed class PSStubGraphBuilder : PSAbstractGraphBuilder
    {

        /// <summary>
        /// Пустой конструктор.
        /// Нужен только для утилиты создания конфигурации PSServerCfg.
        /// </summary>
        public PSStubGraphBuilder()
            : base("PSStubGraphBuilder")
        { }

        /// <summary>
        /// Так не работает.
        /// Нужен только для утилиты создания конфигурации PSServerCfg.
        /// </summary>
        public override void LoadGraph()
        {
            // Always throws, so this graph can only be built and configured, never loaded; the
            // configuration tool needs it only to create instances and read their config fields.
            throw new NotImplementedException("Данный класс предназначен только для утилит создания конфигурации.");
        }
    }
}
