namespace Seltaro
{
    /// <summary>
    /// Numeric values are cast to int for the event mappings, so renumbering a member changes what
    /// is stored.
    /// </summary>
    public enum SeltaroOperation
    {
        Unknown = 0,
        PrintLine = 1,//здесь строки для печати
        StartDocument = 2,
        EndDocument = 3, //финальный расчет, только бруто
        AddSale = 4,
        DiscountPositionCancel = 5, //удалили скидку с позиции
        CacherRegister = 6,
        CacherUnregister = 7,
        CancelDocument = 8, //отмена документа
        Storno = 9,
        Charge = 10,
        DiscountPosition = 11,
        ChangeQuantity = 12,
        DiscountDocument = 13,
        ManualQuantity = 14, //затемнение на весах
        Payment = 15,
        Input = 16, //тип оплаты
        Total = 17, //тотал
    }
}
