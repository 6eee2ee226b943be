using System;
using System.Collections.Generic;

using PS3Intrf;
using PSDeviceIntrf;
using DorbeNia;

namespace PSNVDMidavo
{
    /// <summary>
    /// Device driver that creates cameras from their copy strings; server enumeration and server
    /// devices are not offered.
    /// </summary>
    public sealed class MDDriver : IPSDeviceDriver
    {
        /// <summary>
        /// Возвращает идентификатор драйвера.
        /// </summary>
        public Guid ID
        {
            // A new Guid is built on each read, but the value is fixed, so the driver keeps the
            // same ID.
            get { return new Guid("33645E09-1965-478E-856D-88D7994109AF"); }
        }

        /// <summary>
        /// Определяет, поддерживает ли драйвер перечисление серверов.
        /// </summary>
        public bool IsServerEnumSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Получает название драйвера.
        /// </summary>
        public String Name
        {
            get { return "Microdogital"; }
        }

        /// <summary>
        /// Получает кнопки слайдера,
        /// поддерживаемые драйвером.
        /// </summary>
        public GalneNorButtons SliderButtons
        {
            // Only the listed slider buttons are offered for channels of this driver.
            get { return GalneNorButtons.PlayPause | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4; }
        }

        /// <summary>
        /// Создает устройство по строке копирования.
        /// </summary>
        /// <param name="ident">Строка копирования, полученная
        /// из устройства, к которому принадлежит создаваемое
        /// методом устройство.</param>
        /// <returns>Созданное драйвером устройство или null.</returns>
        public IPSDevice CreateDeviceFromIdent(String ident)
        {
            // A malformed ident throws UriFormatException here, before MDCamera runs its own
            // checks; the editor shows such errors as messages.
            Uri uri = new Uri(ident);
            return new MDCamera(this, uri);
        }

        /// <summary>
        /// Создает сервер по строке копирования.
        /// </summary>
        /// <param name="ident">Строка копирования.</param>
        /// <returns>Созданный сервер или null.</returns>
        public IPSDeviceServer CreateServerFromIdent(String ident)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Вызывается хостом видеомодуля при начале завершения работы с драйвером.
        /// </summary>
        public void Deinitialize()
        {
        }

        /// <summary>
        /// Предоставляет перечислитель по серверам, к которым может подключиться драйвер.
        /// </summary>
        public IEnumerable<IPSDeviceServer> EnumServers()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Вызывается хостом видеомодуля при начале инициализации драйвера.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Назначает драйверу аллокаторы, которые должен использовать драйвер для
        /// создания буферов, хранящихся вне кучи сборщика мусора, и таких, которые
        /// хранятся там.
        /// </summary>
        public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
        {
        }
    }
}
