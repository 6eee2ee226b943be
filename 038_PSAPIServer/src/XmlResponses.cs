/*
 * Builds XML status packets from the database's element-status rows for several monitored
 * subsystems, and also returns the object card and a global alarm flag. Each status method follows
 * the same path: it rebuilds the parameter manager and checks its activation flag, then loads the
 * status rows for one fixed test ID. It throws an exception with a message if there are no rows,
 * and otherwise groups the rows in memory into a devices-and-elements tree. The methods do not
 * depend on one another and can be called in any order. The only state they share is the database
 * handle and the parameter-manager field, which is overwritten on each status call.
 */
using TORDENO.DataModel;
using PSSDB;
using System;
using System.Linq;
using System.Xml.Linq;

namespace PSAPIServer
{
  public class XmlResponses
  {
    /// <summary>
    /// Set once in the constructor; every method runs its queries through this handle.
    /// </summary>
    private SELRABEXDatabase f_db;
    /// <summary>
    /// Replaced at the start of each status method, so it holds the parameters read by the most
    /// recent call; the other two methods never touch it.
    /// </summary>
    private PSDBParamManager f_par_manager;

    public XmlResponses(SELRABEXDatabase db)
    {
      f_db = db;
    }

    /// <summary>
    /// Информация о состоянии СВ.
    /// </summary>
    /// <returns>Xml-пакет.</returns>
    public XElement CreateVideoStatusResponse()
    {
      // Recreated on every call so the activation check sees the current parameter values, not
      // ones cached by an earlier call.
      f_par_manager = f_db.CreateParamManager();
      //Не активирована диагностика для CВ
      if (!f_par_manager.VideoIsActive)
        throw new Exception("Мониторинг не активирован");

      // Rows for test ID 2 are loaded once into an array; all later grouping filters this array in
      // memory rather than querying again.
      PSDBElementStatus[] statuses = f_db.ElementStatus
        .Select(f_db.ElementStatus.Filter(x => x.TestID == 2))
        .ToArray();
      //Нет данных о состоянии элементов СВ.
      if (statuses.Count() == 0)
        throw new Exception("Нет данных о состоянии элементов системы");

      var xml = new XElement("devices");
      var devices = statuses.Where(x => x.Type == ElementType.VideoDecoder).ToList();

      //if true then add unknown device for elements without owner
      if (statuses.Any(x => x.Type == ElementType.VideoCh && x.OwnerCode == null))
        devices.Add(null);

      // A null entry stands for the unknown device: it keeps the placeholder name, status and
      // state 0, and a null owner id. Because of this, the channel query below picks up channels
      // whose OwnerCode is null. Example: channels A (owner D1) and B (owner null) put A under
      // decoder D1 and B under the unknown device.
      foreach (var device in devices)
      {
        string device_name = "Неизвестное устройство";
        int device_status = 0;
        int device_state = 0;
        string device_owner_id = null;
        if (device != null)
        {
          device_name = string.Format("{0} [{1}]", device.Name, device.Code);
          device_status = device.Status;
          device_state = device.State;
          device_owner_id = device.Code;
        }
        // The device type attribute is always the literal 2 here, while each child element writes
        // its own Type cast to int.
        var xml_el = new XElement("device",
          new XAttribute("name", device_name),
          new XAttribute("type", 2),
          new XAttribute("status", device_status),
          new XAttribute("state", device_state));

        // Channels are sorted by Code. A channel whose OwnerCode is non-null but matches no
        // decoder's Code is placed under no device.
        var ordered_elements = statuses.Where(x => x.Type == ElementType.VideoCh && x.OwnerCode == device_owner_id).OrderBy(x => x.Code);
        foreach (var elem in ordered_elements)
        {
          var el_xml = new XElement("el",
            new XAttribute("id", elem.Code),
            new XAttribute("type", (int)elem.Type),
            new XAttribute("name", string.Format("[{0}] {1}", elem.Code, elem.Name)),
            new XAttribute("status", elem.Status),
            new XAttribute("state", elem.State)
          );
          xml_el.Add(el_xml);
        }

        xml.Add(xml_el);
      }

      return xml;
    }

    /// <summary>
    /// Информация о состоянии ДУК.
    /// </summary>
    /// <returns>Xml-пакет.</returns>
    public XElement CreateCashStatusResponse()
    {
      // Same flow as the video method, but uses the cash activation flag and test ID 1.
      f_par_manager = f_db.CreateParamManager();
      //Не активирована диагностика для ДУК
      if (!f_par_manager.CashIsActive)
        throw new Exception("Мониторинг не активирован");

      PSDBElementStatus[] statuses = f_db.ElementStatus
        .Select(f_db.ElementStatus.Filter(x => x.TestID == 1))
        .ToArray();
      //Нет данных о состоянии элементов ДУК.
      if (statuses.Count() == 0)
        throw new Exception("Нет данных о состоянии элементов системы");

      var xml = new XElement("devices");
      // Produces a flat list with no child elements. The id comes from Code, while the name shows
      // OwnerCode in brackets.
      var devices = statuses.Where(x => x.Type == ElementType.Cash).ToArray();
      foreach (var extension in devices)
      {
        var xml_el = new XElement("device",
          new XAttribute("id", extension.Code),
          new XAttribute("type", (int)extension.Type),
          new XAttribute("name", string.Format("{0} [{1}]", extension.Name, extension.OwnerCode)),
          new XAttribute("status", extension.Status),
          new XAttribute("state", extension.State));

        xml.Add(xml_el);
      }

      return xml;
    }

    /// <summary>
    /// Информация о состоянии системы Орион.
    /// </summary>
    /// <returns>Xml-пакет.</returns>
    public XElement CreateOrionStatusResponse()
    {
      // Uses the Orion activation flag and test ID 3.
      f_par_manager = f_db.CreateParamManager();
      //Не активирована диагностика для Ориона
      if (!f_par_manager.OrionIsActive)
        throw new Exception("Мониторинг не активирован");

      PSDBElementStatus[] statuses = f_db.ElementStatus
        .Select(f_db.ElementStatus.Filter(x => x.TestID == 3))
        .ToArray();
      //Нет данных о состоянии элементов Ориона.
      if (statuses.Count() == 0)
        throw new Exception("Нет данных о состоянии элементов системы");

      var xml = new XElement("devices");
      // Device and element ids come from ElPath, but children are still linked by matching
      // OwnerCode to the device's Code.
      var devices = statuses.Where(x => x.Type == ElementType.BolidDevice).ToArray();

      for (int d = 0; d < devices.Length; d++)
      {
        var device = devices[d];
        var xml_el = new XElement("device",
          new XAttribute("id", device.ElPath),
          new XAttribute("type", (int)device.Type),
          new XAttribute("name", device.Name),
          new XAttribute("status", device.Status),
          new XAttribute("state", device.State));

        // Children are taken from all rows of any type with this owner, in array order, without
        // sorting.
        foreach (var element in statuses.Where(x => x.OwnerCode == device.Code))
        {
          var el_xml = new XElement("el",
            new XAttribute("id", element.ElPath),
            new XAttribute("type", (int)element.Type),
            new XAttribute("name", element.Name),
            new XAttribute("status", element.Status),
            new XAttribute("state", element.State)
          );

          xml_el.Add(el_xml);
        }

        xml.Add(xml_el);
      }

      return xml;
    }

    /// <summary>
    /// Информация о состоянии системы Болид.
    /// </summary>
    /// <returns>Xml-пакет.</returns>
    public XElement CreateBolidStatusResponse()
    {
      // This method is gated by the same OrionIsActive flag as CreateOrionStatusResponse, but
      // reads rows for test ID 4.
      f_par_manager = f_db.CreateParamManager();
      //Не активирована диагностика для СКУД
      if (!f_par_manager.OrionIsActive)
        throw new Exception("Мониторинг не активирован");

      PSDBElementStatus[] statuses = f_db.ElementStatus
        .Select(f_db.ElementStatus.Filter(x => x.TestID == 4))
        .ToArray();
      //Нет данных о состоянии элементов Bolid.
      if (statuses.Count() == 0)
        throw new Exception("Нет данных о состоянии элементов системы");

      // Only active configurations are used, in the order SelectWithAutoSort returns them. A
      // configuration with no matching devices still produces an empty config element. Devices
      // whose ExtraInfo matches no active configuration's FormatName are left out.
      var configs = f_db.BolidConfigs.SelectWithAutoSort().Where(x => x.IsActive);
      XElement xml = new XElement("configurations");

      foreach (var config in configs)
      {
        var xml_config = new XElement("config",
          new XAttribute("name", config.Name),
          new XAttribute("source", config.Source));
        foreach (var device in statuses.Where(
            x => x.Type == ElementType.BolidDevice && x.ExtraInfo == config.FormatName))
        {
          var xml_device = new XElement("device",
            new XAttribute("id", device.Code),
            new XAttribute("type", (int)device.Type),
            new XAttribute("name", device.Name),
            new XAttribute("status", device.Status),
            new XAttribute("state", device.State));

          // The error attribute is added only when the text is non-empty, so consumers must treat
          // a missing attribute as no error.
          if (!string.IsNullOrEmpty(device.Error))
            xml_device.Add(new XAttribute("error", device.Error));

          // A child must match both the device's Code and the configuration's FormatName; an
          // element with the right owner but a different format is skipped.
          foreach (var element in statuses.Where(
            x => x.OwnerCode == device.Code && x.ExtraInfo == config.FormatName))
          {
            var xml_el = new XElement("el",
              new XAttribute("id", element.Code),
              new XAttribute("type", (int)element.Type),
              new XAttribute("name", element.Name),
              new XAttribute("status", element.Status),
              new XAttribute("state", element.State));

            if (!string.IsNullOrEmpty(element.Error))
              xml_el.Add(new XAttribute("error", element.Error));

            xml_device.Add(xml_el);
          }

          xml_config.Add(xml_device);
        }
        xml.Add(xml_config);
      }

      return xml;
    }

    /// <summary>
    /// Информация по объекту.
    /// </summary>
    /// <returns>Xml-пакеты.</returns>
    public XElement[] CreateObjInfoResponse()
    {
      // No card gives null and the exception below. More than one row makes SingleOrDefault throw
      // InvalidOperationException instead.
      var poses = f_db.POSObjects.SelectWithAutoSort().SingleOrDefault();

      //Карточка объекта не найдена.
      if (poses == null)
        throw new Exception("Карточка объекта не найдена");

      // Returns five sibling elements without a wrapper, so the caller decides where to put them.
      return new[]
      {
        new XElement("id", poses.ID),
        new XElement("region", poses.Region),
        new XElement("division", poses.Division),
        new XElement("name", poses.Name),
        new XElement("address", poses.Address)
      };
    }



    public XElement CreateAlarmFlagServer()
    {
      // Requires at least one active job configuration whose Shema equals PSDiagnostic.xml;
      // otherwise monitoring counts as inactive.
      if (f_db.JobConfigs.Select(i => i.IsActive == true && i.Shema == "PSDiagnostic.xml")
        .FirstOrDefault() == null)
        throw new Exception("Система мониторинга неактивна");

      // Top(1) stops at the first row with a positive State, across every test ID. Example: states
      // 0, 0 and 3 give true; all zeros give false.
      bool state = (f_db.ElementStatus.Select(
          QueryInstruction.Top(1),
          f_db.ElementStatus.Filter(i => i.State > 0)).FirstOrDefault() != null);

      XElement response = new XElement("flag");
      // A bool is written as the XML text "true" or "false".
      response.SetValue(state);

      return response;
    }
  }
}
