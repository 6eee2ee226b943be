/*
 * Flags a shift close made outside administrator key mode, either at once or after watching what
 * follows it. Key-state operations keep a flag current. When a shift close qualifies and neither
 * analysis option is on, it is reported straight away; otherwise it is held in
 * f_violation_transaction. With AnalysisRecoveryCheck, a later recovery operation clears the held
 * close, and a receipt-ending operation reports it unless goods analysis is also on. With
 * AnalysisGoodsCheck, the barcodes of the receipt before the close are compared with the next
 * receipt's barcodes when that receipt ends, and a low overlap reports the held close.
 */
using System;
using PSBase;
using PSServerBase;
using PSSDB;
using LORSAVIO;
using System.Linq;
using System.Collections.Generic;

namespace PSStandartScenario
{
    /// <summary>
    /// Класс нарушения "Закрытие смены не в состоянии администратора"
    /// </summary>
    [PSDBAutoCreateAttribute( true )]
    public sealed class PSSCNX5CancelDocument : PSSCNStream
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public PSSCNX5CancelDocument()
            : base( "PSSCNX5CancelDocument", 1015, "Аннулирование чека", 1, "Автоматические", "Кассир рассчитался с покупателем, не выдав ему чек. Чек не закрыт, значит, после ухода покупателя кассир может отменять товары, начислять скидки и совершать другие действия, направленные на образование неучтенного излишка денежных средств." )
        {
            // With false, the key position is ignored and every shift close qualifies.
            AdminModeCheck = false;
        }

        /// <summary>
        /// Класс контекста транзакции
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Casts the base owner so the context can read this scenario's option properties.
            /// </summary>
            public PSSCNX5CancelDocument Owner { get { return (PSSCNX5CancelDocument)base.Owner; } }

            /// <summary>
            /// Режим администратора
            /// </summary>
            private bool f_admin_mode;

            /// <summary>
            /// Shift-close transaction waiting for the recovery or goods analysis to decide, and
            /// the one the violation is attached to; null when nothing is pending.
            /// </summary>
            private PSDBTransaction f_violation_transaction;

            /// <summary>
            /// Операции завершения чека
            /// </summary>
            private readonly OperType[] f_reset_opers = {
                                                            OperType.КонецДокумента,
                                                            OperType.АннулированиеДокумента,
                                                            OperType.CancelTotalDoc
                                                        };

            /// <summary>
            /// Distinct barcodes of the current receipt, emptied at each document start.
            /// </summary>
            private List<string> id_goods = new List<string>();

            /// <summary>
            /// Copy of the barcodes of the receipt that was open before the held shift close, taken
            /// at the next document start.
            /// </summary>
            private List<string> id_goods_violation = new List<string>();

            public Context( PSSCNX5CancelDocument owner, PSDBCash cash )
                : base( owner, cash )
            {
            }

            protected override PSDBViolation Run()
            {
                while( true )
                {
                    // Each pass of the loop handles one transaction, and the fields keep their
                    // values between passes, so the key flag and the held close carry across
                    // receipts.
                    Wait();
                    //Состояние ключа
                    if( (int)Transaction.OperType == 10013 )
                    {
                        // The flag only changes on this operation, so it keeps the last reported
                        // key position until the next one.
                        f_admin_mode = ( Transaction.KeyState == PSDBKeyState.Administrator );
                    }
                    //Закрытие смены не в состоянии администратора
                    if( Transaction.OperType == OperType.ЗакрытиеСмены )
                    {
                        // Because of the OR, turning AdminModeCheck off makes the key position
                        // irrelevant.
                        if( !f_admin_mode || !Owner.AdminModeCheck )
                        {
                            if( Owner.AnalysisRecoveryCheck || Owner.AnalysisGoodsCheck )
                            {
                                // continue skips the checks below, so the shift close itself is
                                // never treated as a receipt-ending or document operation.
                                f_violation_transaction = Transaction;
                                continue;
                            }

                            // Without either analysis option, the violation is raised on the close
                            // itself.
                            return CreateViolation( ViolationType, Transaction );
                        }
                    }


                    if( Owner.AnalysisRecoveryCheck && f_violation_transaction != null )
                    {
                        //Восстановление чека
                        if( (int)Transaction.OperType == 6056 )
                        {
                            // A recovery after the close clears it, so no violation is raised for
                            // it, even when goods analysis is also on.
                            f_violation_transaction = null;
                        }
                        else if( f_reset_opers.Contains( Transaction.OperType ) )
                        {
                            // When goods analysis is on, the decision is left to the barcode
                            // comparison below.
                            if( Owner.AnalysisGoodsCheck == false )
                            {
                                var result = CreateViolation( ViolationType, f_violation_transaction );
                                f_violation_transaction = null;
                                return result;
                            }
                        }
                    }

                    if( Owner.AnalysisGoodsCheck )
                    {
                        //Открытие покупателя
                        if( Transaction.OperType == OperType.НачалоДокумента )
                        {
                            // The previous receipt's barcode set is kept only while a close is
                            // held; id_goods still holds that set here because it is cleared just
                            // after.
                            if( f_violation_transaction != null )
                            {
                                id_goods_violation.Clear();
                                id_goods_violation.AddRange( id_goods );
                            }
                            id_goods.Clear();
                        }
                        //Добавление покупки
                        else if( Transaction.OperType == OperType.ДобавлениеТовараВДокумент )
                        {
                            // Duplicates are skipped, so each barcode counts once however many
                            // times it was added.
                            if( !id_goods.Contains( Transaction.BarCode ) )
                                id_goods.Add( Transaction.BarCode );
                        }
                        else if( f_reset_opers.Contains( Transaction.OperType ) )
                        {
                            if( f_violation_transaction == null )
                            {
                                // With nothing held, the snapshot is dropped so a stale list is
                                // not compared later.
                                id_goods_violation.Clear();
                            }
                            else
                            {
                                // Counts how many of the earlier receipt's barcodes reappear in
                                // the receipt that is ending.
                                int count = 0;
                                foreach( string id_g in id_goods_violation )
                                {
                                    if( id_goods.Contains( id_g ) )
                                        count++;
                                }

                                // Example: 4 earlier barcodes with 1 found gives 25, which is
                                // under 50, so a violation is raised; 2 found gives 50, which is
                                // not below 50, so the held close is cleared. With an empty
                                // earlier list, 0/0 in float is NaN, the comparison is false and
                                // the close is dropped.
                                float p = (float)count / (float)id_goods_violation.Count() * 100;
                                if( p < 50.0f )
                                {
                                    PSDBViolation result = CreateViolation( ViolationType, f_violation_transaction );
                                    f_violation_transaction = null;
                                    id_goods.Clear();
                                    id_goods_violation.Clear();
                                    return result;
                                }
                                else
                                {
                                    // Both branches clear the held close and both lists, so each
                                    // close is judged against one following receipt only.
                                    f_violation_transaction = null;
                                    id_goods.Clear();
                                    id_goods_violation.Clear();
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///Проверка положения ключа
        /// </summary>
        [PSControlGenerate( PSControlType.CheckBox, "Проверка положения ключа" )]
        [PSBinaryConfigField]
        public bool AdminModeCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Анализ выполнения операции 'Восстановление чека'
        /// </summary>
        [PSControlGenerate( PSControlType.CheckBox, "Анализ операции 'Восстановление чека'" )]
        [PSBinaryConfigField]
        public bool AnalysisRecoveryCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Анализ позиций в следующем чеке
        /// </summary>
        [PSControlGenerate( PSControlType.CheckBox, "Анализ позиций в следующем чеке" )]
        [PSBinaryConfigField]
        public bool AnalysisGoodsCheck
        {
            get;
            set;
        }

        /// <см cref="PSBase.IPSPlugin.CreateContext"/>
        protected override PSSCNStreamContext CreateStreamContext( PSDBCash cash )
        {
            // Each cash gets its own Context, so key state and held closes are kept per cash.
            return new Context( this, cash );
        }
    }
}
