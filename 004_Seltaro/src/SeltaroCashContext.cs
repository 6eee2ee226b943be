using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;

namespace Seltaro
{
  /// <summary>
  /// One context per till: the constructor starts a worker thread that takes lines pushed by the
  /// source thread and turns recognised sequences into packets. Dispose sets the stop flag and
  /// wakes the worker.
  /// </summary>
  public sealed class SeltaroCashContext : IDisposable
  {
    #region Типы данных

    /// <summary>
    /// One journal line. The first 16 characters are a fixed prefix: 3 digits for the till number,
    /// 10 digits for the time stamp, 1 digit for the receive status, 1 letter for the line kind and
    /// 1 character for the display row.
    /// </summary>
    public struct BLLine
    {
      public string f_source;
      public string f_full_prefix;
      
      public int f_cash_no;
      public ulong f_time_stamp;
      public byte f_receive_status;
      public BLLineType f_line_type;
      public byte f_line_number;
      public string f_line;


      public BLLine(string src)
      {
        // Any line shorter than the prefix is rejected here, so everything after this point can
        // rely on the prefix being complete.
        if (src.Length < 16)
          throw new Exception("Длина строки не должна быть менее 16 символов.");
        f_full_prefix = src.Substring(0, 16); // Взяли 16 символов
        f_source = src;
        try
        {
          f_cash_no = int.Parse(f_full_prefix.Substring(0, 3));
          f_time_stamp = ulong.Parse(f_full_prefix.Substring(3, 10));
          f_receive_status = byte.Parse(f_full_prefix.Substring(13, 1));
          // Only 'P', 'D' and 'S' are known kinds. Any other letter becomes Unknown, and no parser
          // accepts Unknown, so such lines are only ever skipped.
          switch (f_full_prefix[14])
          {
            case 'P': f_line_type = BLLineType.Printer; break;
            case 'D': f_line_type = BLLineType.Operator; break;
            case 'S': f_line_type = BLLineType.Scanner; break;
            default: f_line_type = BLLineType.Unknown; break;
          }
          char c = f_full_prefix[15];
          // A space means no row number (0). A digit gives its value, e.g. '2' gives 2. Any other
          // character gives c - '0' cast to byte, so a letter produces an arbitrary row number
          // instead of an error.
          f_line_number = c == ' ' ? (byte)0 : (byte)(c - '0');
          // The check is always true after the guard above. A line of exactly 16 characters gives
          // an empty text.
          f_line = src.Length >= 16 ? src.Substring(16) : "";
        }
        catch (FormatException fe)
        {
          // Only format errors are rewrapped with the source line. An overflow, such as a till
          // number above 255 in the status byte, passes through unchanged.
          throw new Exception(string.Format(@"Ошибка анализа строки {0}: {1}", src, fe.Message));
        }
      }
    }

    public enum BLLineType
    {
      Unknown, Scanner, Operator, Printer
    }

    public struct BLCacher
    {
      public int f_code;
      public string f_name;
    }

    public struct BLGood
    {
      public ulong f_code;
      public string f_name;
    }

    public struct BLPacket
    {
      public DateTime d_time;
      public Int32 cash_num;
      public BLCacher cashier;
      public SeltaroOperation oper;
      public List<BLField> lst_fields;
    }

    public struct BLField
    {
      public string f_name;
      public object f_value;
    }

    public delegate void SendLog(string mes);
    public delegate void CreatePacket(BLPacket pack);


    /// <summary>
    /// Вызывается для печати (и, возможно, прочей отладочной информации)
    /// </summary>
    public event SendLog OnLog;

    /// <summary>
    /// Вызывается для создания BLPacket-пакета
    /// </summary>
    public event CreatePacket OnCreatePacket;


    #endregion

    private int f_cash_no;

    private object f_lock = new object();
    private AutoResetEvent f_signal = new AutoResetEvent(false);
    private Queue<BLLine> f_income_queue = new Queue<BLLine>();



    /// <summary>
    /// Конструктор контекста
    /// </summary>
    /// <param name="owner">Источник (указывает на себя)</param>
    /// <param name="cash_no">Номер кассы</param>
    public SeltaroCashContext(SeltaroSource owner, int cash_no, object processor_lock)
    {
      f_cash_no = cash_no;
      // The code 6666 with this name marks "no cashier known". Log-in and log-out reset to the
      // same value, and only a recognised receipt header replaces it.
      f_casher = new BLCacher() { f_code = 6666, f_name = "Кассир не определен" };
      f_processor_lock = processor_lock;
      // Amounts in the journal use '.' as the decimal point whatever the machine culture is.
      // Negative pattern 1 accepts a leading minus, as in "-12.50".
      f_nf = new NumberFormatInfo();
      f_nf.CurrencyDecimalSeparator = ".";
      f_nf.NumberDecimalSeparator = ".";
      f_nf.CurrencyNegativePattern = 1;
      f_nf.NumberNegativePattern = 1;
      // The thread is started before the constructor returns, but the fields it reads are already
      // set. It waits until PushLine supplies lines.
      f_thread = new Thread(Processor);
      f_thread.Start();
    }

    public object LockObject { get { return f_lock; } }


    /// <summary>
    /// Тупо ожидает строку, прочитанную у источника. Лочит объект разбора для выполнения манипуляций с очередью
    /// </summary>
    /// <returns>Возвращает первую строку из очереди на чтение без ее извлечения</returns>
    private BLLine PeekLine()
    {
      // Polls once a second as well as waiting on the signal, so a signal that arrives between the
      // lock and WaitOne costs at most one second of delay. Once disposing is set, this throws
      // instead of returning.
      while (!f_disposing)
      {

        lock (f_lock)
        {
          if (f_income_queue.Count > 0)
            return f_income_queue.Peek();
        }

        // The same AutoResetEvent is shared by PeekLine and ReadLine. Only one worker thread waits
        // on it, so a single Set is enough.
        f_signal.WaitOne(1000);
      }
      throw new Exception(string.Format(@"Контекст кассы {0}: Ошибка ожидания следующей строки!", f_cash_no));
    }

    /// <summary>
    /// Тупо ожидает строку, прочитанную у источника. Лочит объект разбора для выполнения манипуляций с очередью
    /// </summary>
    /// <returns>Возвращает и удаляет первую строку из очереди на чтение</returns>
    private BLLine ReadLine()
    {
      while (!f_disposing)
      {

        lock (f_lock)
        {
          if (f_income_queue.Count > 0)
            return f_income_queue.Dequeue();
        }

        f_signal.WaitOne(1000);
        
      }
      throw new Exception(string.Format(@"Контекст кассы {0}: Ошибка ожидания следующей строки!", f_cash_no));
    }

    /// <summary>
    /// Основной обработчик строки
    /// </summary>
    private void Processor()
    {
      // The outer catch ends the worker for good. It is reached when an exception escapes the
      // inner catch, for example when ReadLine throws during disposal or when OnLog has no
      // subscriber.
      try
      {
        while (!f_disposing)
        {
          try
          {

            // The order matters. Each parser peeks at the head line and returns false without
            // consuming it, and the first parser that matches wins. For example, a scanner line
            // must reach ParseAddSale3 before any parser that consumes lines. Moving a parser can
            // change which one takes a shared line.
            if (ParseManualQuantity()) continue;
            if (ParseAddSale3()) continue;
            if (ParseStartDocument()) continue;
            if (ParseEndDocument()) continue;
            if (ParseCancelDocument()) continue;
            if (ParseTotal()) continue;
            if (ParseCharge()) continue;
            if (ParseDiscountPosition()) continue;
            if (ParseDiscountDocument()) continue;
            if (ParsePayment()) continue;
            if (ParseRegister()) continue;
            if (ParseUnregister()) continue;
            if (ParseInput()) continue;

            // Если команда осталась нераспознанной, по тупо берем очередную строку и идем дальше...
            ReadLine();
          }
          catch (Exception ex)
          {
            // When disposing, the exception is normally the "waiting for next line" one raised by
            // PeekLine or ReadLine, so the loop stops quietly.
            if (f_disposing) return;
            OnLog(string.Format(@"Ошибка обработки входящих данных: {0}: {1}", ex.GetType(), ex.Message));
            OnLog(ex.StackTrace);
            // Drops the head line so the same bad line cannot throw forever. Parsers that had
            // already consumed some lines leave those lines lost as well.
            ReadLine();
          }

        }

      }
      catch (Exception ex)
      {
        OnLog(string.Format(@"Аварийная остановка: {0}: {1}", ex.GetType(), ex.Message));
        OnLog(ex.StackTrace);
      }
    }

    #region Статические методы

    private delegate bool CharChecker(char c);

    private static bool CheckString(string src, CharChecker checker)
    {
      int max_length = src.Length;
      for (int i = 0; i < max_length; i++)
        if (!checker(src[i])) return false;
      return true;
    }

    private static bool IsSpace(char c)
    {
      // Tab, CR and LF count as separators along with the space character.
      return c == ' ' || c == '\x9' || c == '\xD' || c == '\xA';
    }

    private static bool IsSpace(string src)
    {
      return CheckString(src, IsSpace);
    }

    private static bool IsDigit(char c)
    {
      return c >= '0' && c <= '9';
    }

    private static bool IsDigit(string src)
    {
      // An empty string passes, because no character fails the check. Callers still parse the
      // number afterwards.
      return CheckString(src, IsDigit);
    }

    /// <summary>
    /// Splits on runs of whitespace and drops empty pieces, e.g. "  12  **3*  7 " gives ["12",
    /// "**3*", "7"].
    /// </summary>
    private static string[] SplitSpaceTrim(string src)
    {
      List<string> result = new List<string>(src.Length / 2 + 1);
      int source_length = src.Length;
      StringBuilder sb = null;
      for (int i = 0; i < source_length; i++)
      {
        if (IsSpace(src[i]))
        {
          if (sb != null)
          {
            result.Add(sb.ToString());
            sb = null;
          }
        }
        else
        {
          if (sb == null)
          {
            sb = new StringBuilder();
          }
          sb.Append(src[i]);
        }
      }
      if (sb != null)
        result.Add(sb.ToString());

      return result.ToArray();
    }

    #endregion

    /// <summary>
    ///   Установлено/изменено количество товаров
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseManualQuantity()
    {
      BLLine line = PeekLine();
      if (line.f_line_type != BLLineType.Operator || line.f_line_number != 1 || !line.f_line.StartsWith(@"К-ВО")) return false;
      string[] sa = line.f_line.Split(new char[] { ':'});
      decimal dec_qu;
      // The quantity is the text after the first ':'. Only "К-ВО" lines on operator row 1 with a
      // parsable number are taken.
      if (sa.Count() < 2 || !decimal.TryParse(sa[1], NumberStyles.Number, f_nf, out dec_qu)) return false;

      List<BLField> fields = new List<BLField>();
      fields.Add(new BLField() { f_name = "GoodQuantity", f_value = dec_qu });
      
      // The packet is sent before the line is consumed. If a handler throws, the same line is
      // still at the head and is then dropped by the catch in Processor.
      SendBLPacket(SeltaroOperation.ManualQuantity, fields);
      
      ReadLine();
      return true;
    }

    /// <summary>
    ///   Кассир анмельден
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseRegister()
    {
      BLLine line = PeekLine();
      // Кассир анмельден
      if (line.f_line_type == BLLineType.Printer && line.f_line.Trim().StartsWith(@"ANMELDUNG MIT"))
      {
        ReadLine();
        f_casher = new BLCacher() { f_code = 6666, f_name = "Кассир не определен" };
        List<BLField> fields = new List<BLField>();
        SendBLPacket(SeltaroOperation.CacherRegister, fields);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Кассир снимает регистрацию
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseUnregister()
    {
      BLLine line = PeekLine();
      // Кассир отастегнулся
      if (line.f_line_type == BLLineType.Printer && line.f_line.Trim().Contains(@"ABMELDUNG"))
      {
        ReadLine();
        List<BLField> fields = new List<BLField>();
        // The packet is sent with the cashier who is logging out, and only afterwards is the
        // cashier reset.
        SendBLPacket(SeltaroOperation.CacherUnregister, fields);
        f_casher = new BLCacher() { f_code = 6666, f_name = "Кассир не определен" };
        return true;
      }
      return false;
    }

    /// <summary>
    ///   Команда Ввод (внесение)
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseInput()
    {
      // СУММА ОБОР. ДЕНГИ             9000.00
      BLLine line = PeekLine();
      if (line.f_line_type != BLLineType.Printer) return false;
      // The pattern needs exactly two decimals and nothing after them. The '.' in "ОБОР." is an
      // unescaped regex dot and matches any character.
      Match mtch = Regex.Match(line.f_line, @"^СУММА ОБОР. ДЕНГИ\s+(?<sum>\d+\.\d{2})$");
      if (!mtch.Success) return false;
      decimal total_doc;
      if (!decimal.TryParse(mtch.Groups["sum"].Value, NumberStyles.Number, f_nf, out total_doc)) return false;
      ReadLine();
      List<BLField> fields = new List<BLField>();
      fields.Add(new BLField() { f_name = "TotalDoc", f_value = total_doc });
      // Cash deposits use document type 6. Receipt starts use 1 and returns use 2.
      fields.Add(new BLField() { f_name = "DocType", f_value = 6 });
      SendBLPacket(SeltaroOperation.Input, fields);
      return true;
    }

    /// <summary>
    ///   Обработка строки вида ОКРУГЛЕНИЕ 0.00 *
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseDiscountPosition()
    {
      BLLine line = PeekLine();
      if (line.f_line_type != BLLineType.Printer) return false;
      // Any printer line containing '*' and ending in " *" is taken as a position discount. The
      // amount is the last word, not counting a trailing " *".
      if (!line.f_line.Contains('*')) return false;
      string text = null;
      // Тут косяк - для строки с символом * обязательно должен быть отступ при печати слева! Иначе искать будет, а найдет не верный!
      if (line.f_line.LastIndexOf(' ') < 0) return false;
      if (line.f_line.LastIndexOf(@" *") < 0) return false;

      // Look-up на скидку за округление 
      if (line.f_line.Trim().StartsWith("RUNDUNG") || line.f_line.Trim().StartsWith("ОКРУГЛЕНИЕ"))
        text = "Скидка - округление копеек";
      decimal discount;
      // A trailing " *" is skipped, so the amount is the last word before it. A line ending in
      // "... -0.50" with the "*" placed before it also parses.
      string amount = line.f_line.TrimEnd();
      if (amount.EndsWith(@" *")) amount = amount.Remove(amount.Length - 2).TrimEnd();
      if (!decimal.TryParse(amount.Substring(amount.LastIndexOf(' ') + 1), NumberStyles.Number, f_nf, out discount)) return false;
      // The text is whatever comes before the last " *", so it overwrites the rounding label set
      // just above.
      text = line.f_line.Remove(line.f_line.LastIndexOf(@" *")).Trim();
      List<BLField> fields = new List<BLField>();
      fields.Add(new BLField() { f_name = "Text", f_value = text });
      fields.Add(new BLField() { f_name = "Discount", f_value = discount });
      // Price and quantity are non-zero only when ParseAddSale3 has just seen a changed-quantity
      // row. Both are cleared below, so that data is attached to at most one discount.
      if (f_new_price != 0.0m && f_new_quantity != 0.0m) // Также дополняем пакет инфой о новой позиции (без этого кассовая смена с позициями работать не хочет)
      {
        fields.Add(new BLField() { f_name = "GoodCode", f_value = f_last_scan});
        fields.Add(new BLField() { f_name = "GoodName", f_value = f_good_name}); 
        fields.Add(new BLField() { f_name = "GoodPrice", f_value = f_new_price });
        fields.Add(new BLField() { f_name = "GoodQuantity", f_value = f_new_quantity });
        fields.Add(new BLField() { f_name = "GoodTotal", f_value = f_new_quantity * f_new_price });
        f_last_scan = null;
      }

      SendBLPacket(SeltaroOperation.DiscountPosition, fields);
      f_new_price = f_new_quantity = 0.0m;
      ReadLine();
      return true;
    }

    /// <summary>
    ///   Обработка строки вида СКИДКА %
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseDiscountDocument()
    {
      // Идет подряд 4 строки - описание скидки, пустая строка, процент скидки в формате 2 цифры, пустая строка
      BLLine line = PeekLine();
      // Expects four operator rows in a row: "СКИДКА %:" on row 1, an empty row 2, the percentage
      // on row 2, and then the rows that follow.
      if (line.f_line_type != BLLineType.Operator || line.f_line_number != 1 || line.f_line.Trim() != @"СКИДКА %:") return false;
      line = ReadLine();
      line = PeekLine();
      // When a check fails after a ReadLine, the lines already read stay consumed. The remaining
      // lines go on to the other parsers.
      if (line.f_line_type != BLLineType.Operator || line.f_line_number != 2 || line.f_line.Trim().Length > 0) return false;
      line = ReadLine();
      line = PeekLine();
      if (line.f_line_type != BLLineType.Operator || line.f_line_number != 2) return false;
      string ds = line.f_line.Trim();
      if (!IsDigit(ds)) return false;
      int discount;
      // Whole percentages from 0 to 99 only. For example, "15" gives 15 and "100" is rejected.
      if (!int.TryParse(ds, out discount) || discount < 0 || discount >= 100) return false;
      line = ReadLine();

      List<BLField> fields = new List<BLField>();
      fields.Add(new BLField() { f_name = "Discount", f_value = discount });

      SendBLPacket(SeltaroOperation.DiscountDocument, fields);
      return true;
    }

    /// <summary>
    /// Пробивает сдачу
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseCharge()
    {
      BLLine line = PeekLine();
      if (line.f_line_type != BLLineType.Operator) return false;
      // Unlike ParseInput, the '.' is not escaped here and there is no end anchor, so "СДАЧА RUB
      // 12,50" also matches and then fails in TryParse.
      Match mtch = Regex.Match(line.f_line, @"^СДАЧА\s+RUB\s+(?<sum>\d+.\d{2})");
      if (!mtch.Success) return false;
      decimal payback;
      if (!decimal.TryParse(mtch.Groups["sum"].Value, NumberStyles.Number, f_nf, out payback)) return false;

      List<BLField> fields = new List<BLField>();
      fields.Add(new BLField() { f_name = "Payback", f_value = payback });

      SendBLPacket(SeltaroOperation.Charge, fields);
      ReadLine();
      return true;
    }

    /// <summary>
    /// Старт документа
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseStartDocument()
    {
      // Проверяем, что первая строка == **** чек или **** Возврат.Печать чека"
      BLLine line = PeekLine();
      List<BLField> fields = new List<BLField>();
      // A return header is recognised on any kind of line. It sets the document number to -1
      // because the real number only appears in the footer.
      if (line.f_line.Contains(@"**") && line.f_line.Contains(@"ВОЗВРАТ"))
      {
        // Ставим маркер поиска конца документа - возврат
        f_doc_number = -1;
        fields = new List<BLField>();
        fields.Add(new BLField() { f_name = "DocNum", f_value = f_doc_number });
        fields.Add(new BLField() { f_name = "DocType", f_value = 2 });
      }
      else
      {
        // Это может быть строка начала документа. Тогда она в формате:
        // <Номер кассы> **<Номер по порядку>* <Код кассира> <Кассир> <Номер документа> <Дата и время>
        // После применения SplitSpaceTrim(string) должно получиться 6 составных блоков
        if (line.f_line_type != BLLineType.Printer) return false;
        string[] ssa = SplitSpaceTrim(line.f_line);
        // A header has exactly 6 fields: the till number, "*n*", the cashier code, the cashier
        // name, the document number and the date and time. For example, "3 **12* 45 IVANOV 1021
        // 01.02.2020" matches.
        if (ssa.Length != 6) return false;
        if (!IsDigit(ssa[0])) return false;
        int i;
        // A header that carries another till's number is not treated as a start here.
        if (!int.TryParse(ssa[0], out i) || i != f_cash_no) return false;
        string s1 = ssa[1];
        if (s1.Length < 3 || !s1.StartsWith(@"*") || !s1.EndsWith(@"*")) return false;
        // Первая распознаваемая строка найдена
        s1 = ssa[4];
        int doc_no;
        if (!int.TryParse(s1, out doc_no)) return false;

        // Несистемный подход, но сделано для проверки строки анализатором.
        Match mtch = f_match_date.Match(ssa[5]);
        // Only the date part needs to match. Its first separator is any character and the second
        // must be '.'.
        if (!mtch.Success) return false;

        // Теперь вторая строка (с фамилией кассира)
        if (!int.TryParse(ssa[2], out i)) return false;

        f_doc_number = doc_no;
        fields.Add(new BLField() { f_name = "DocNum", f_value = doc_no });
        fields.Add(new BLField() { f_name = "DocType", f_value = 1 });
        // The cashier name is a single field, so a name containing a space changes the field count
        // and the header is rejected.
        f_casher = new BLCacher() { f_code = i, f_name = "Кассир " + ssa[3] };
      }
      SendBLPacket(SeltaroOperation.StartDocument, fields);

      ReadLine();

      return true; // Распознана фигня
    }

    /// <summary>
    ///   Обработка подвала документа.
    /// </summary>
    /// <returns>true - распознана</returns>
    /// <remarks>Дата и время сбрасываются!</remarks>
    private bool ParseEndDocument()
    {
      // Вторая строка отбивки вида <R-Nr : ххх-yyyyyyyy-zzz-docno w:vvv.ууу>
      BLLine line = PeekLine();
      if (line.f_line_type != BLLineType.Printer) return false;
      Match mtch = f_match_end_doc.Match(line.f_line);
      if (!mtch.Success) return false;
      // TryParse writes the document number field even when it fails (it then becomes 0), so the
      // value is reset to -1 straight away.
      if(!int.TryParse(mtch.Groups[1].Value, out f_doc_number)) // -1 для нормального возврата
      {
        f_doc_number = -1; // Нет нормального номера документа.
        return false;
      }

      List<BLField> fields = new List<BLField>();
      fields.Add(new BLField() { f_name = "DocNum", f_value = f_doc_number });
      // The total is the last value seen by ParseTotal. It is not cleared between documents, so a
      // receipt without a TOTAL line reports the previous one.
      fields.Add(new BLField() { f_name = "TotalDoc", f_value = f_total });

      SendBLPacket(SeltaroOperation.EndDocument, fields);
      this.f_doc_number = -1; // Закрыли документ, сбрасываем документ закрывашку
      // Drops every line that shares the footer's time stamp, the footer included, because the
      // rest of the footer block arrives with that same stamp. This blocks until a line with a
      // newer stamp arrives.
      SkipByStamp();

      return true;
    }

    /// <summary>
    /// Обработка отмены/аннулирования чека
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseCancelDocument()
    {
      BLLine line = PeekLine();
      // Быстрая закрывашка для чека в маркерах
      if (line.f_line_type == BLLineType.Operator && line.f_line_number == 1 && line.f_line.StartsWith(@"FIS-ERR:"))
      {
        ReadLine();
        List<BLField> fields = new List<BLField>();
        fields.Add(new BLField() { f_name = "DocNum", f_value = f_doc_number });
        fields.Add(new BLField() { f_name = "TotalDoc", f_value = f_total });
        SendBLPacket(SeltaroOperation.CancelDocument, fields);
        this.f_doc_number = -1; // Закрыли документ, сбрасываем документ закрывашку
        return true;
      }

      // Аннулирование или отмена печати
      if (line.f_line_type != BLLineType.Operator || line.f_line_number != 2) return false;
      if (line.f_line.Trim() != @"СТОРНО") return false;
      ReadLine();
      line = PeekLine();
      if (line.f_line_type != BLLineType.Operator || line.f_line_number != 2 ||
        line.f_line.Trim().Length > 0) return true;
      ReadLine();
      line = PeekLine();
      if (line.f_line_type != BLLineType.Operator || line.f_line_number != 1 || line.f_line.Trim() != @"ДОБРЫЙ ДЕНЬ!")
      {
        if (line.f_line_type != BLLineType.Printer) return false;
        // Аннулирование чека. Сбрасываем все оставшиеся строки
        while (line.f_line_type == BLLineType.Printer) { line = ReadLine(); line = PeekLine(); }
        if (line.f_line_type != BLLineType.Operator || line.f_line_number != 1 ||
          line.f_line.Trim() != @"ДОБРЫЙ ДЕНЬ!") return false;
      }

      List<BLField> cancel_fields = new List<BLField>();
      cancel_fields.Add(new BLField() { f_name = "DocNum", f_value = f_doc_number });
      cancel_fields.Add(new BLField() { f_name = "TotalDoc", f_value = f_total });

      SendBLPacket(SeltaroOperation.CancelDocument, cancel_fields);
      this.f_doc_number = -1; // Закрыли документ, сбрасываем документ закрывашку
      return true; // Распознана фигня
    }

    /// <summary>
    /// Пропускает текущие строки с одинаковым timestamp
    /// </summary>
    private void SkipByStamp()
    {
      // Assumes the head line is the one that starts the block. The loop always consumes at least
      // one line.
      ulong ts = PeekLine().f_time_stamp;
      BLLine line;
      do
      {
        if (f_disposing) return;
        ReadLine();
        line = PeekLine();
      }
      while (ts == line.f_time_stamp);
    }

    /// <summary>
    /// Оплата документа (тут оба способа - написаны на русском языке как ОПЛАЧЕНО НАЛИЧНЫЕ и ОПЛАЧЕНО КАРТА)
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParsePayment()
    {
      //// Часть далека от идеала. В случае изменения формата строки нужно будет менять код
      BLLine line = PeekLine();
      if (line.f_line_type != BLLineType.Printer || !line.f_line.Contains(@"ОПЛАЧЕНО")) return false;
      PSSDB.PSDBPayType t;
      // Cash is checked first, so a line containing both words counts as cash. Each type then has
      // to match its own exact text.
      if (line.f_line.Contains(@"НАЛИЧНЫЕ")) t = PSSDB.PSDBPayType.Cash;
      else
        if (line.f_line.Contains(@"КАРТА")) t = PSSDB.PSDBPayType.Card;
        else return false;
      Match mtch;
      if (t == PSSDB.PSDBPayType.Cash)
        mtch = Regex.Match(line.f_line, @"^ОПЛАЧЕНО НАЛИЧНЫЕ\s+(?<sum>-?\d+\.\d{2})$");
      else
        mtch = Regex.Match(line.f_line, @"^ОПЛАЧЕНО КРЕД КАРТА О\s+(?<sum>-?\d+\.\d{2})$");
      if (!mtch.Success) return false;
      decimal total_doc;
      if (!decimal.TryParse(mtch.Groups["sum"].Value, NumberStyles.Number, f_nf, out total_doc)) return false;
      ReadLine();

      List<BLField> fields = new List<BLField>();
      fields.Add(new BLField() { f_name = "PayType", f_value = t });
      fields.Add(new BLField() { f_name = "Payment", f_value = total_doc });
      SendBLPacket(SeltaroOperation.Payment, fields);
      return true;
    }

    /// <summary>
    ///   Пакет продажи-позиции
    /// </summary>
    /// <returns>true - распознана</returns>
    /// <remarks>Внутри разбор ведется тупо, так как логика работы предусматривает то что парсер не запускается
    /// в случае когда сторно ставилось после продажи. Проверки на то было ли это сторно - не будет</remarks>
    private bool ParseAddSale3()
    {
      BLLine line = PeekLine();
      // Первая строка - сканирование, короткий штрих-код. Длину подстроки посмотрел эмпирическим путем
      if (line.f_line_type == BLLineType.Scanner)
      {
        if (line.f_line.Length < 31)
          f_last_scan = line.f_line;
        else
        {
          ReadLine(); // Читаем строку сканирования вне зависимости от результата ниже
          line = PeekLine();
          if (line.f_line_type == BLLineType.Printer)
            f_last_scan = RemoveZero(line.f_line);
        }
        ReadLine();
        return true;
      }

      if (line.f_line_type != BLLineType.Printer) return false;
      string[] sa = SplitSpaceTrim(line.f_line);

      decimal qu = 1.0m;
      decimal el_price;
      decimal sum_total = -1m;
      // Проверяем вторую строку на наличие отдельно выделенного единичного количества и отдельно к-ва-общая_сумма
      if (sa.Length >= 3)
      {
        // Логика разбора двухстрочного варианта и короткий вариант - схожи!!
        if ((sa[sa.Length - 2] != "B") && (sa[sa.Length - 2] != "C")) return false; // False!!!!!!! А не смог разобрать (строка длиннее 30 - короткое наименование!)

        if (!decimal.TryParse(sa[sa.Length - 1], NumberStyles.Number, f_nf, out sum_total)) return false;
        SeltaroOperation op;
        if (sum_total >= 0) op = SeltaroOperation.AddSale; else op = SeltaroOperation.Storno;
        
        
        // Тут разбор строки - ЕСЛИ РАЗОБРАТЬ КОЛ-ВО ПО ТЕКСИОСНОВОЙ СТРОКЕ НЕ УДАЛОСЬ, ТО РАЗБИРАЕМ ЧЕРЕЗ ВТОРУЮ СТРОКУ ОПЕРАТОРА.
        int end_position = 0;
        // The third field from the end is read with the '.' format.
        // If it is not a number, the quantity is 1 and the name takes one more field.
        if (!decimal.TryParse(sa[sa.Length - 3].Trim(), NumberStyles.Number, f_nf, out qu))
        {
          qu = 1.0m;
          end_position = sa.Length - 2;
        }
        else
          end_position = sa.Length - 3;

        // With no scanned code, the first word of the line stands in as the item code. The code is
        // cleared once the sale (or its changed-quantity discount) has been reported.
        if (f_last_scan == null) f_last_scan = sa[0]; // Если скан-код не опредлен, то обрабатываем ручной ввод с ИНН, 0.0м - установка цены по умолчанию

        ReadLine();
        line = PeekLine();

        // Пропускаем строку с артикулом
        if (line.f_line_type == BLLineType.Printer)
        {
          ReadLine();
          line = PeekLine();
        }

        // At this point the sale line has already been consumed, so returning false drops it
        // without sending a packet.
        if (line.f_line_type != BLLineType.Operator) return false;

        if (line.f_line_number == 1)
          f_good_name = line.f_line.Trim();
        else if (line.f_line_number == 2) // Если длинное имя - обрабатываем только вторую строку - придется подключать и первую...
        {
          f_good_name = "";
          // The name is built from the fields of the sale line. For example,
          // ["MILK","1L","2","B","1.98"] with a quantity gives "MILK 1L".
          for(int i = 0; i < end_position; i++)
            f_good_name += sa[i] + " ";
          f_good_name = f_good_name.Trim();
        }
        else
          return false;

        if (f_last_scan == null) f_last_scan = sa[0]; // Если скан-код не опредлен, то обрабатываем ручной ввод с ИНН, 0.0м - установка цены по умолчанию
        if(line.f_line_type == BLLineType.Operator && line.f_line_number != 2)
        {
          ReadLine();
          line = PeekLine();
        }
        // This match result is not used. Its only effect is that mtch is declared here.
        Match mtch = Regex.Match(line.f_line, @"^\s*(?<quantity>\d+(.\d+)?)\s+(?<total>\d+.\d{2})" );
        if (op == SeltaroOperation.AddSale )
          el_price = Math.Round(sum_total / qu, 2, MidpointRounding.AwayFromZero);
        else
          el_price = Math.Round(-sum_total / qu, 2, MidpointRounding.AwayFromZero);

        List<BLField> fields = new List<BLField>();
        fields.Add(new BLField() { f_name = "GoodCode", f_value = f_last_scan});
        fields.Add(new BLField() { f_name = "GoodName", f_value = f_good_name});
        fields.Add(new BLField() { f_name = "GoodPrice", f_value = el_price });
        fields.Add(new BLField() { f_name = "GoodQuantity", f_value = qu});
        fields.Add(new BLField() { f_name = "GoodTotal", f_value = sum_total });
        SendBLPacket(op, fields);
        ReadLine();
        // Дополнительная проверка для предыдущей строки. Если к-во менялось, то новая строка будет заполнена
        line = PeekLine();
        if (line.f_line_type == BLLineType.Operator)
        {
          // An operator row holding a quantity and a price right after a sale means the quantity
          // was changed. These values are kept for the next position discount.
          mtch = Regex.Match(line.f_line, @"^\s*(?<quantity>\d+(.\d+)?)\s+(?<price>\d+.\d{2})");
          if (mtch.Success && decimal.TryParse(mtch.Groups["quantity"].Value, NumberStyles.Number, f_nf, out qu) &&
            decimal.TryParse(mtch.Groups["price"].Value, NumberStyles.Number, f_nf, out el_price))
          {
            f_new_quantity = qu;
            f_new_price = el_price;
            line = ReadLine();
            return true;
          }        
        }
        f_new_quantity = f_new_price = 0.0m; // Дополнение для того чтобы после изменения скидки на округление не добавлялось количество
        f_last_scan = null;
        return true;
      }

      return false;
    }

    /// <summary>
    ///   Распознавание "T O T A L ххх.ухх" - последняя ремарка перед подтверждением нал\безнал
    /// </summary>
    /// <returns>true - распознана</returns>
    private bool ParseTotal()
    {
      BLLine line = PeekLine();
      if (line.f_line_type != BLLineType.Printer) return false;
      if (!line.f_line.StartsWith(@"T O T A L")) return false;
      decimal total;
      // Text after the label is parsed with the '.' format. For example, "T O T A L   123.45"
      // gives 123.45.
      if (!decimal.TryParse(line.f_line.Substring(@"T O T A L".Length).Trim(), NumberStyles.Number, f_nf, out total)) return false;
      this.f_total = total;

      SendBLPacket(SeltaroOperation.Total, new List<BLField>() { 
        new BLField() { f_name = "TotalDoc", f_value = f_total}
      });

      ReadLine();
      return true;
    }

    /// <summary>
    /// Посылает пакет в клиент считывателя
    /// </summary>
    /// <param name="bl_oper">Операция</param>
    /// <param name="parameters">Параметры</param>
    private void SendBLPacket(SeltaroOperation bl_oper , List<BLField> parameters)
    {
      // Shared with the other tills' contexts, so packet handlers are never called at the same
      // time from several workers.
      lock(f_processor_lock)
      {
        BLPacket packet = new BLPacket()
        {
          d_time = DateTime.Now,
          cash_num = f_cash_no,
          cashier = f_casher.Value,
          oper = bl_oper,
          lst_fields = parameters
        };

        // Throws if no handler is attached. The exception is caught in Processor and the head line
        // is dropped.
        OnCreatePacket(packet);
      }
    }

    /// <summary>
    /// Очистка нулей в начале строки
    /// </summary>
    private string RemoveZero(string src)
    {
      while (true)
      {
        // Removes every leading '0'. For example, "000123" gives "123", and "000" gives an empty
        // string.
        if (!src.StartsWith(@"0")) return src;
        src = src.Substring(1, src.Length - 1);
      }
    }


    /// <summary>
    /// Запись прочитанной строки из источника. Вызывается из потока источника!
    /// </summary>
    /// <param name="line">Строка</param>
    public void PushLine(BLLine line)
    {
      // Lines for another till are refused, because the document and cashier state belongs to one
      // till only.
      if (line.f_cash_no != f_cash_no) throw new Exception("Пришла строка для другой кассы!");

      lock (f_lock)
      {
        f_income_queue.Enqueue(line);
      }
      // Set is called outside the lock. A waiting worker either sees the new line when it next
      // locks the queue or wakes on this signal.
      f_signal.Set();
    }

    #region Реализация IDisposable

    /// <summary>
    /// Признак того что объект выполняет процедуру сброса
    /// </summary>
    private bool f_disposing = false;

    /// <summary>
    /// Сброс объекта. Выставляет признак остановки и будит поток разбора
    /// </summary>
    public void Dispose()
    {
      if(!f_disposing)
      {
        // The flag is a plain bool without volatile. The worker also re-checks it after each wait
        // of at most one second.
        f_disposing = true; // В любом случае выставляем в 1 (чтобы глубоко поток удобнее было закрывать).
        f_signal.Set(); // Будим поток, ибо дальше он заснет ^^
      }
      
    }

    #endregion

    #region Свойства и поля класса

    public int DocNumber { get { return f_doc_number; } }

    /// <summary>
    /// -1 means no open document, or a return whose number is not yet known.
    /// </summary>
    private int f_doc_number = -1;
    private Thread f_thread;
    private NumberFormatInfo f_nf;

    private BLCacher? f_casher;
    private object f_processor_lock;

    private decimal f_total;
    
    private static System.Text.RegularExpressions.Regex f_match_date =
      new System.Text.RegularExpressions.Regex(@"(\d{2}).(\d{2})\.(\d{4})", RegexOptions.Compiled | RegexOptions.Singleline);
    private static System.Text.RegularExpressions.Regex f_match_decimal = 
      new System.Text.RegularExpressions.Regex(@"\d+.\d{2}", RegexOptions.Compiled | RegexOptions.Singleline);
    private static System.Text.RegularExpressions.Regex f_match_end_doc =
      new System.Text.RegularExpressions.Regex(@"RE-NR: \d+-\d{8}-\d+-(\d+)", RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Null until a scan or a manual sale. It is cleared after the sale, or its changed-quantity discount, is reported.
    /// </summary>
    private string f_last_scan = null; // Последний сканкод
    private string f_good_name = @"Из прошлого добавления";

    /// <summary>
    /// Non-zero only between a sale with a changed quantity and the position discount that follows
    /// it.
    /// </summary>
    private decimal f_new_price = 0.0m;
    private decimal f_new_quantity = 0.0m;

    #endregion



    
  }
}
