using PSSDB;
using PSBase;
using System.Collections.Generic;
using PSServerBase;
using System;
using LORSAVIO;

namespace PSStandartScenario
{
    /// <summary>
    /// Мошеннтичество кассира т.е. начисление бонусов с целью обмана налоговой т.к выдачя бонусной карты предоставляет скидку
    /// Внимание! Основные конфигурационные параметры данного класса лежат в таблице psdbscenario
    /// Планируется осовременивание данного подхода, с тем чтобы каждый сценарий позволял хранить
    /// свои конфигурационные параметры.
    /// Посление сценария : Продажа наличными с выдачей бонусной карты
    /// </summary>
    [PSDBAutoCreate(false)]
    public sealed class PSSCNTorvezaFraudBonusNal : PSSCNStream
    {
        /// <summary>
        /// Максимальное количество применений одной карты в день
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Допустимое количество применений карты за день")]
        public int MaxCount { get; set; }

        /// <summary>
        /// Конструктор сценария
        /// </summary>
        public PSSCNTorvezaFraudBonusNal()
            : base("PSSCNTorvezaFraudBonusCard", 2000,
            "Продажа с начислением бонусов(Наличный расчет)", 1,
            "Автоматическиие",

            "Кассир не спрашивает у покупателя, есть ли у него бонусная карта, а умышленно затягивает паузу перед закрытием чека и выдачей чека покупателю. \r\nКогда покупатель уходит, кассир использует свою бонусную карту и получает бонусы (например, 20% от стоимости чека ). Таким образом, кассир крадет бонусы покупателя  \r\n")
        {
            // With the default of 2, a card may be used twice per day and the third use is
            // flagged.
            this.MaxCount = 2;
        }

        /// <summary>
        /// Создает контекст подсчета
        /// </summary>
        /// <param name="cash">Касса</param>
        /// <returns></returns>
        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            // Each cash register gets its own context, so counters and violations are kept per
            // register, not shared across the store.
            return new Context(this, cash);
        }

        /// <summary>
        /// Контекст подсчета
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Списка карт
            /// </summary>
            private Dictionary<string, int> f_dic_cards;
            /// <summary>
            /// Последняя транзакция
            /// </summary>
            private PSDBTransaction f_last_trans;
            /// <summary>
            /// Была ли оплата наличными
            /// </summary>
            private bool f_was_nal;
            /// <summary>
            /// Счетчик карт и транзакция на этой карте
            /// </summary>
            private Dictionary<string, List<Guid>> f_dic_card_trans;

            /// <summary>
            /// Нарушения по картам
            /// </summary>
            private Dictionary<string, PSDBViolation> f_dic_card_violations;

            /// <summary>
            /// Владелец контекста
            /// </summary>
            public new PSSCNTorvezaFraudBonusNal Owner
            {
                // The base Owner is always this scenario type, because CreateStreamContext passes
                // this to the constructor.
                get { return (PSSCNTorvezaFraudBonusNal)base.Owner; }
            }

            /// <summary>
            /// Конструктор контекста подсчета
            /// </summary>
            /// <param name="owner">Сценарий, выполняющий подсчет</param>
            /// <param name="cash">Касса для подсчета</param>
            public Context(PSSCNTorvezaFraudBonusNal owner, PSDBCash cash)
                : base(owner, cash)
            {
                this.f_dic_cards = new Dictionary<string, int>();
                this.f_dic_card_trans = new Dictionary<string, List<Guid>>();
                this.f_dic_card_violations = new Dictionary<string, PSDBViolation>();

            }
            /// <summary>
            /// Производит подсчет
            /// </summary>
            /// <returns>Созданное нарушения</returns>
            protected override PSDBViolation Run()
            {
                int l_cnt;
                String l_card;
                while (true)
                {
                    // ожидаем транзакцию для обработки
                    this.Wait();

                    // проверяем не закончился ли день
                    if (this.f_last_trans != null)
                    {
                        // The per-card counters, transaction lists and violations are dropped when
                        // the day-of-month of this transaction differs from that of the last
                        // counted one, so the MaxCount limit applies per day. Only the Day
                        // component is compared, not the full date.
                        if (this.f_last_trans.Date.Day != this.Transaction.Date.Day)
                        {
                            this.f_dic_cards.Clear();
                            this.f_dic_card_trans.Clear();
                            this.f_dic_card_violations.Clear();
                        }
                    }


                    // проверяем не продажа ли это
                    if (this.Transaction.OperType == OperType.ОплатаВыплата)
                    {
                        // Each sale line overwrites the flag with whether it was paid in cash. A
                        // bonus accrual is therefore judged by the pay type of the most recent
                        // sale, not by the whole check.
                        if (this.Transaction.PayType == PSDBPayType.Cash) this.f_was_nal = true;
                        else this.f_was_nal = false;

                    }


                    // проверяем не бонусная ли карта у покупателя
                    if (this.Transaction.OperType != OperType.НачислениеБонусов || !this.f_was_nal)
                    {
                        return null;
                    }

                    // The card number is the key for all three per-card dictionaries.
                    l_card = this.Transaction.CardNumber;

                    // увеличиваем сч
                    // если что создаем новый
                    if (this.f_dic_cards.TryGetValue(l_card, out l_cnt))
                    {
                        // The card is already known, so its transaction list exists, because the
                        // two dictionaries are always filled together.
                        List<Guid> f_t = this.f_dic_card_trans[l_card];
                        f_t.Add(this.Transaction.ID);
                        this.f_dic_card_trans[l_card] = f_t;
                        l_cnt++;
                        this.f_dic_cards[l_card] = l_cnt;
                        this.f_last_trans = this.Transaction;
                        // проверяем не конец ли
                        if (l_cnt > this.Owner.MaxCount) break;
                    }
                    else
                    {
                        // The first use of the day is recorded with a count of 1 and never raises
                        // a violation, even if MaxCount is 0.
                        this.f_dic_cards.Add(l_card, 1);
                        this.f_dic_card_trans.Add(l_card, new List<Guid> { this.Transaction.ID });
                        this.f_last_trans = this.Transaction;
                        return null;
                    }
                }

                // конечная точка запускаем мошенничетва
                // создаем нарушение
                if (this.f_dic_card_violations.ContainsKey(l_card))
                {
                    PSDBViolation l_violationn_old = this.f_dic_card_violations[l_card];
                    l_violationn_old.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                    l_violationn_old.Update();
                    return null;
                }
                // The new violation is tied to the transaction that crossed the limit. Every
                // transaction counted for the card today is attached as related, so with MaxCount
                // 2 it carries three IDs.
                PSDBViolation l_transViolation = this.CreateViolation(this.ViolationType, this.Transaction);
                l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                this.f_dic_card_violations.Add(l_card, l_transViolation);
                return l_transViolation;
            }

        }
    }

    /// <summary>
    /// Мошеннтичество кассира т.е. начисление бонусов с целью обмана налоговой т.к выдачя бонусной карты предоставляет скидку
    /// Внимание! Основные конфигурационные параметры данного класса лежат в таблице psdbscenario
    /// Планируется осовременивание данного подхода, с тем чтобы каждый сценарий позволял хранить
    /// свои конфигурационные параметры.
    /// Посление сценария : Продажа  с выдачей бонусной карты по безналу
    /// </summary>
    [PSDBAutoCreate(false)]
    public sealed class PSSCNTorvezaFraudBonusBeznal : PSSCNStream
    {
        /// <summary>
        /// Максимальное количество применений одной карты в день
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Допустимое количество применений карты за день")]
        public int MaxCount { get; set; }

        /// <summary>
        /// Конструктор сценария
        /// </summary>
        public PSSCNTorvezaFraudBonusBeznal()
            : base("PSSCNTorvezaFraudBonusBeznal", 2001,
            "Продажа с начислением бонусов(Безналичный расчет)", 1,
            "Автоматическиие",

"Кассир не спрашивает у покупателя, есть ли у него бонусная карта, а умышленно затягивает паузу перед закрытием чека и выдачей чека покупателю. \r\nКогда покупатель уходит, кассир использует свою бонусную карту и получает бонусы (например, 20% от стоимости чека ). Таким образом, кассир крадет бонусы покупателя  \r\n")
        {
            this.MaxCount = 2;
        }

        /// <summary>
        /// Создает контекст подсчета
        /// </summary>
        /// <param name="cash">Касса</param>
        /// <returns></returns>
        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        /// <summary>
        /// Контекст подсчета
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Списка карт
            /// </summary>
            private Dictionary<string, int> f_dic_cards;
            /// <summary>
            /// Последняя транзакция
            /// </summary>
            private PSDBTransaction f_last_trans;
            /// <summary>
            /// Был ли уже безнал
            /// </summary>
            private bool f_was_beznal;
            /// <summary>
            /// Счетчик карт и транзакция на этой карте
            /// </summary>
            private Dictionary<string, List<Guid>> f_dic_card_trans;

            /// <summary>
            /// Нарушения по картам
            /// </summary>
            private Dictionary<string, PSDBViolation> f_dic_card_violations;

            /// <summary>
            /// Владелец контекста
            /// </summary>
            public new PSSCNTorvezaFraudBonusBeznal Owner
            {
                get { return (PSSCNTorvezaFraudBonusBeznal)base.Owner; }
            }

            /// <summary>
            /// Конструктор контекста подсчета
            /// </summary>
            /// <param name="owner">Сценарий, выполняющий подсчет</param>
            /// <param name="cash">Касса для подсчета</param>
            public Context(PSSCNTorvezaFraudBonusBeznal owner, PSDBCash cash)
                : base(owner, cash)
            {
                this.f_dic_cards = new Dictionary<string, int>();
                this.f_dic_card_trans = new Dictionary<string, List<Guid>>();
                this.f_dic_card_violations = new Dictionary<string, PSDBViolation>();

            }
            /// <summary>
            /// Производит подсчет
            /// </summary>
            /// <returns>Созданное нарушения</returns>
            protected override PSDBViolation Run()
            {
                int l_cnt;
                String l_card;
                while (true)
                {
                    // ожидаем транзакцию для обработки
                    this.Wait();

                    // проверяем не закончился ли день
                    if (this.f_last_trans != null)
                    {
                        // The per-card state is cleared when the day-of-month changes between the
                        // last counted transaction and this one. From then on, counting for every
                        // card starts again from zero.
                        if (this.f_last_trans.Date.Day != this.Transaction.Date.Day)
                        {
                            this.f_dic_cards.Clear();
                            this.f_dic_card_trans.Clear();
                            this.f_dic_card_violations.Clear();
                        }
                    }


                    // проверяем не продажа ли это
                    // и безнал ли пошел
                    if (this.Transaction.OperType == OperType.ОплатаВыплата)
                    {
                        // Each sale overwrites the flag with whether it was a cashless payment.
                        // Later bonus accruals are judged by the most recent sale only.
                        if (this.Transaction.PayType == PSDBPayType.Card) this.f_was_beznal = true;
                        else this.f_was_beznal = false;

                    }


                    // проверяем не бонусная ли карта у покупателя
                    if (this.Transaction.OperType != OperType.НачислениеБонусов || !this.f_was_beznal)
                    {
                        return null;
                    }

                    l_card = this.Transaction.CardNumber;

                    // увеличиваем сч
                    // если что создаем новый
                    if (this.f_dic_cards.TryGetValue(l_card, out l_cnt))
                    {
                        List<Guid> f_t = this.f_dic_card_trans[l_card];
                        f_t.Add(this.Transaction.ID);
                        this.f_dic_card_trans[l_card] = f_t;
                        l_cnt++;
                        this.f_dic_cards[l_card] = l_cnt;
                        this.f_last_trans = this.Transaction;
                        // проверяем не конец ли
                        if (l_cnt > this.Owner.MaxCount) break;
                    }
                    else
                    {
                        this.f_dic_cards.Add(l_card, 1);
                        this.f_dic_card_trans.Add(l_card, new List<Guid> { this.Transaction.ID });
                        this.f_last_trans = this.Transaction;
                        return null;
                    }
                }

                // конечная точка запускаем мошенничетва
                // создаем нарушение
                if (this.f_dic_card_violations.ContainsKey(l_card))
                {
                    PSDBViolation l_violationn_old = this.f_dic_card_violations[l_card];
                    l_violationn_old.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                    l_violationn_old.Update();
                    return null;
                }
                // The violation is anchored on the transaction that exceeded the limit. All of
                // that card's counted transactions today become related transactions.
                PSDBViolation l_transViolation = this.CreateViolation(this.ViolationType, this.Transaction);
                l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                this.f_dic_card_violations.Add(l_card, l_transViolation);
                return l_transViolation;
            }

        }

    }

    /// <summary>
    /// Частичная оплата слриптов добавление бонусов
    /// Внимание! Основные конфигурационные параметры данного класса лежат в таблице psdbscenario
    /// Планируется осовременивание данного подхода, с тем чтобы каждый сценарий позволял хранить
    /// свои конфигурационные параметры.
    /// Посление сценария : Продажа с частичной оплатой бонусами и наличными
    /// </summary>
    [PSDBAutoCreate(false)]
    public sealed class PSSCNTorvezaPayNalBonus : PSSCNStream
    {
        /// <summary>
        /// Максимальное количество применений одной карты в день
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Допустимое количество применений карты за день")]
        public int MaxCount { get; set; }
        /// <summary>
        /// Конструктор сценария
        /// </summary>
        public PSSCNTorvezaPayNalBonus()
            : base("PSSCNTorvezaPayNalBonus", 2002,
            "Продажа с частичной оплатой наличными и бонусами", 1,
            "Автоматическиие",
            "Кассир умышленно затягивает паузу перед закрытием чека и выдачей чека покупателю. Когда покупатель уходит, кассир использует свою бонусную карту, \r\nчтобы частично покрыть стоимость товара бонусами со своей бонусной карты. По сути, кассир монетизирует свои бонусы.")
        {
            this.MaxCount = 2;
        }
        /// <summary>
        /// Создает контекст подсчета
        /// </summary>
        /// <param name="cash">Касса</param>
        /// <returns></returns>
        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        /// <summary>
        /// Контекст подсчета
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Списка карт
            /// </summary>
            private Dictionary<string, int> f_dic_cards;
            /// <summary>
            /// Счетчик карт и транзакция на этой карте
            /// </summary>
            private Dictionary<string, List<Guid>> f_dic_card_trans;

            /// <summary>
            /// Нарушения по картам
            /// </summary>
            private Dictionary<string, PSDBViolation> f_dic_card_violations;
            /// <summary>
            /// Последняя транзакция
            /// </summary>
            private PSDBTransaction f_last_trans;
            /// <summary>
            /// Транзакция пототекущего расчета бонусами
            /// </summary>
            private PSDBTransaction f_bonuspay;

            /// <summary>
            /// Была ли оплата наличными
            /// </summary>
            private bool f_was_nal;

            /// <summary>
            /// Владелец контекста
            /// </summary>
            public new PSSCNTorvezaPayNalBonus Owner
            {
                get { return (PSSCNTorvezaPayNalBonus)base.Owner; }
            }

            /// <summary>
            /// Конструктор контекста подсчета
            /// </summary>
            /// <param name="owner">Сценарий, выполняющий подсчет</param>
            /// <param name="cash">Касса для подсчета</param>
            public Context(PSSCNTorvezaPayNalBonus owner, PSDBCash cash)
                : base(owner, cash)
            {
                this.f_dic_cards = new Dictionary<string, int>();
                this.f_dic_card_trans = new Dictionary<string, List<Guid>>();
                this.f_dic_card_violations = new Dictionary<string, PSDBViolation>();
            }
            /// <summary>
            /// Производит подсчет
            /// </summary>
            /// <returns>Созданное нарушения</returns>
            protected override PSDBViolation Run()
            {

                // ожидаем транзакцию для обработки
                this.Wait();

                // проверяем не новый ли это чек
                if (this.Transaction.OperType == OperType.НачалоДокумента || this.Transaction.OperType == OperType.КонецДокумента)
                {
                    f_was_nal = false;
                    f_bonuspay = null;
                }


                // проверяем не закончился ли день
                if (this.f_last_trans != null)
                {
                    // The per-card state resets when the day-of-month changes. f_was_nal and
                    // f_bonuspay are not touched here; they are reset only at the start or end of
                    // a check.
                    if (this.f_last_trans.Date.Day != this.Transaction.Date.Day)
                    {
                        this.f_dic_cards.Clear();
                        this.f_dic_card_trans.Clear();
                        this.f_dic_card_violations.Clear();
                    }
                }

                // если не продажа
                // обновляем последнюю транзакцию и выходим
                if (this.Transaction.OperType != OperType.ОплатаВыплата)
                {
                    this.f_last_trans = this.Transaction;
                    return null;
                }
                int l_cnt;
                // Only the first cash payment in a check is handled. Later cash lines fall through
                // to the final return null because f_was_nal is already true.
                if (this.Transaction.PayType == PSDBPayType.Cash && !f_was_nal)
                {
                    f_was_nal = true;
                    // оплата наличными
                    // проверяем не была ли это оплата бонусами
                    // если нет то выходим
                    this.f_last_trans = this.Transaction;
                    // A cash payment with no earlier bonus payment in this check is not counted.
                    if (this.f_bonuspay == null) return null;
                    // создаем карту и выходим
                    if (this.f_dic_cards.TryGetValue(this.f_bonuspay.CardNumber, out l_cnt))
                    {
                        List<Guid> f_t = this.f_dic_card_trans[this.f_bonuspay.CardNumber];
                        f_t.Add(this.Transaction.ID);
                        f_dic_card_trans[f_bonuspay.CardNumber] = f_t;
                        l_cnt++;
                        this.f_dic_cards[this.f_bonuspay.CardNumber] = l_cnt;
                        // With MaxCount 2, the third paired check on the same card in a day
                        // produces the violation. The violation is tied to the current cash
                        // transaction.
                        if (l_cnt > this.Owner.MaxCount)
                        {
                            PSDBViolation l_transViolation;
                            if (this.f_dic_card_violations.ContainsKey(this.f_bonuspay.CardNumber))
                            {
                                l_transViolation = this.f_dic_card_violations[this.f_bonuspay.CardNumber];
                                l_transViolation.SetRelatedTrans(f_dic_card_trans[this.f_bonuspay.CardNumber].ToArray());
                                l_transViolation.Update();
                                return null;
                            }
                            l_transViolation = this.CreateViolation(this.ViolationType, this.Transaction);
                            l_transViolation.SetRelatedTrans(f_dic_card_trans[this.f_bonuspay.CardNumber].ToArray());
                            this.f_dic_card_violations.Add(this.f_bonuspay.CardNumber, l_transViolation);
                            return l_transViolation;
                        }
                    }
                    else
                    {
                        this.f_dic_cards.Add(this.f_bonuspay.CardNumber, 1);
                        this.f_dic_card_trans.Add(this.f_bonuspay.CardNumber, new List<Guid> { this.Transaction.ID });
                        return null;
                    }
                }
                else if (this.Transaction.PayType == PSDBPayType.BonusCard)
                {
                    String l_card = this.Transaction.CardNumber;
                    // если наличных еще не было -то запоминаем текущую транзакцию бонусной 
                    // и выходим
                    if (!f_was_nal)
                    {
                        this.f_bonuspay = this.Transaction;
                        return null;
                    }

                    // если наличные
                    // то обновляем транзакци и создаем карту
                    this.f_last_trans = this.Transaction;

                    // A bonus payment made after cash in the same check is counted at once against
                    // its own card. Each further bonus payment in that check is counted again.
                    if (this.f_dic_cards.TryGetValue(l_card, out l_cnt))
                    {
                        List<Guid> f_t = this.f_dic_card_trans[l_card];
                        f_t.Add(this.Transaction.ID);
                        f_dic_card_trans[l_card] = f_t;
                        l_cnt++;
                        this.f_dic_cards[l_card] = l_cnt;
                        if (l_cnt > this.Owner.MaxCount)
                        {
                            PSDBViolation l_transViolation;
                            if (this.f_dic_card_violations.ContainsKey(l_card))
                            {
                                l_transViolation = this.f_dic_card_violations[l_card];
                                l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                                l_transViolation.Update();
                                return null;
                            }
                            l_transViolation = this.CreateViolation(this.ViolationType, this.Transaction);
                            l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                            this.f_dic_card_violations.Add(l_card, l_transViolation);
                            return l_transViolation;
                        }
                    }
                    else
                    {
                        this.f_dic_cards.Add(l_card, 1);
                        this.f_dic_card_trans.Add(l_card, new List<Guid> { this.Transaction.ID });
                        return null;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Частичная оплата слриптов добавление бонусов
    /// Внимание! Основные конфигурационные параметры данного класса лежат в таблице psdbscenario
    /// Планируется осовременивание данного подхода, с тем чтобы каждый сценарий позволял хранить
    /// свои конфигурационные параметры.
    /// Посление сценария : Продажа с частичной оплатой бонусами и безналичными расчетами
    /// </summary>
    [PSDBAutoCreate(false)]
    public sealed class PSSCNTorvezaPayBeznalBonus : PSSCNStream
    {
        /// <summary>
        /// Максимальное количество применений одной карты в день
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Допустимое количество применений карты за день")]
        public int MaxCount { get; set; }
        /// <summary>
        /// Конструктор сценария
        /// </summary>
        public PSSCNTorvezaPayBeznalBonus()
            : base("PSSCNTorvezaPayNalBonus", 2003,
            "Продажа с частичной оплатой банковской картой и бонусами", 1,
            "Автоматическиие",
            "Кассир умышленно затягивает паузу перед закрытием чека и выдачей чека покупателю. Когда покупатель уходит, кассир использует свою бонусную карту, \r\nчтобы частично покрыть стоимость товара бонусами со своей бонусной карты. По сути, кассир монетизирует свои бонусы.")
        {
            this.MaxCount = 2;
        }
        /// <summary>
        /// Создает контекст подсчета
        /// </summary>
        /// <param name="cash">Касса</param>
        /// <returns></returns>
        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        /// <summary>
        /// Контекст подсчета
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Списка карт
            /// </summary>
            private Dictionary<string, int> f_dic_cards;
            /// <summary>
            /// Счетчик карт и транзакция на этой карте
            /// </summary>
            private Dictionary<string, List<Guid>> f_dic_card_trans;

            /// <summary>
            /// Нарушения по картам
            /// </summary>
            private Dictionary<string, PSDBViolation> f_dic_card_violations;
            /// <summary>
            /// Последняя транзакция
            /// </summary>
            private PSDBTransaction f_last_trans;
            /// <summary>
            /// Транзакция пототекущего расчета бонусами
            /// </summary>
            private PSDBTransaction f_bonuspay;

            /// <summary>
            /// Была ли оплата бесналичными
            /// </summary>
            private bool f_was_beznal;

            /// <summary>
            /// Владелец контекста
            /// </summary>
            public new PSSCNTorvezaPayBeznalBonus Owner
            {
                get { return (PSSCNTorvezaPayBeznalBonus)base.Owner; }
            }

            /// <summary>
            /// Конструктор контекста подсчета
            /// </summary>
            /// <param name="owner">Сценарий, выполняющий подсчет</param>
            /// <param name="cash">Касса для подсчета</param>
            public Context(PSSCNTorvezaPayBeznalBonus owner, PSDBCash cash)
                : base(owner, cash)
            {
                this.f_dic_cards = new Dictionary<string, int>();
                this.f_dic_card_trans = new Dictionary<string, List<Guid>>();
                this.f_dic_card_violations = new Dictionary<string, PSDBViolation>();
            }
            /// <summary>
            /// Производит подсчет
            /// </summary>
            /// <returns>Созданное нарушения</returns>
            protected override PSDBViolation Run()
            {

                // ожидаем транзакцию для обработки
                this.Wait();

                // проверяем не новый ли это чек
                if (this.Transaction.OperType == OperType.НачалоДокумента || this.Transaction.OperType == OperType.КонецДокумента)
                {
                    f_was_beznal = false;
                    f_bonuspay = null;
                }


                // проверяем не закончился ли день
                if (this.f_last_trans != null)
                {
                    // The per-card state resets when the day-of-month changes. f_was_beznal and
                    // f_bonuspay survive this and are reset only at check boundaries.
                    if (this.f_last_trans.Date.Day != this.Transaction.Date.Day)
                    {
                        this.f_dic_cards.Clear();
                        this.f_dic_card_trans.Clear();
                        this.f_dic_card_violations.Clear();
                    }
                }

                // если не продажа
                // обновляем последнюю транзакцию и выходим
                if (this.Transaction.OperType != OperType.ОплатаВыплата)
                {
                    this.f_last_trans = this.Transaction;
                    return null;
                }
                int l_cnt;

                // Only the first cashless payment in a check is handled. Repeats in the same check
                // reach the final return null.
                if (this.Transaction.PayType == PSDBPayType.Card && !f_was_beznal)
                {
                    f_was_beznal = true;
                    // оплата безналом
                    // проверяем не была ли это оплата бонусами
                    // если нет то выходим
                    this.f_last_trans = this.Transaction;
                    // A cashless payment with no earlier bonus payment in this check is not
                    // counted.
                    if (this.f_bonuspay == null) return null;
                    // создаем карту и выходим
                    if (this.f_dic_cards.TryGetValue(this.f_bonuspay.CardNumber, out l_cnt))
                    {
                        List<Guid> f_t = this.f_dic_card_trans[this.f_bonuspay.CardNumber];
                        f_t.Add(this.Transaction.ID);
                        f_dic_card_trans[f_bonuspay.CardNumber] = f_t;
                        l_cnt++;
                        this.f_dic_cards[this.f_bonuspay.CardNumber] = l_cnt;
                        // With MaxCount 2, the third paired check per card per day raises the
                        // violation, anchored on the current cashless transaction.
                        if (l_cnt > this.Owner.MaxCount)
                        {
                            PSDBViolation l_transViolation;
                            if (this.f_dic_card_violations.ContainsKey(this.f_bonuspay.CardNumber))
                            {
                                l_transViolation = this.f_dic_card_violations[this.f_bonuspay.CardNumber];
                                l_transViolation.SetRelatedTrans(f_dic_card_trans[this.f_bonuspay.CardNumber].ToArray());
                                l_transViolation.Update();
                                return null;
                            }
                            l_transViolation = this.CreateViolation(this.ViolationType, this.Transaction);
                            l_transViolation.SetRelatedTrans(f_dic_card_trans[this.f_bonuspay.CardNumber].ToArray());
                            this.f_dic_card_violations.Add(this.f_bonuspay.CardNumber, l_transViolation);
                            return l_transViolation;
                        }
                    }
                    else
                    {
                        this.f_dic_cards.Add(this.f_bonuspay.CardNumber, 1);
                        this.f_dic_card_trans.Add(this.f_bonuspay.CardNumber, new List<Guid> { this.Transaction.ID });
                        return null;
                    }
                }

                else if (this.Transaction.PayType == PSDBPayType.BonusCard)
                {
                    String l_card = this.Transaction.CardNumber;
                    // если безнала еще не было -то запоминаем текущую транзакцию бонусной 
                    // и выходим
                    if (!f_was_beznal)
                    {
                        this.f_bonuspay = this.Transaction;
                        return null;
                    }

                    // если безнал
                    // то обновляем транзакци и создаем карту
                    this.f_last_trans = this.Transaction;

                    // A bonus payment after a cashless one in the same check counts directly
                    // against its card.
                    if (this.f_dic_cards.TryGetValue(l_card, out l_cnt))
                    {
                        List<Guid> f_t = this.f_dic_card_trans[l_card];
                        f_t.Add(this.Transaction.ID);
                        f_dic_card_trans[l_card] = f_t;
                        l_cnt++;
                        this.f_dic_cards[l_card] = l_cnt;
                        if (l_cnt > this.Owner.MaxCount)
                        {
                            PSDBViolation l_transViolation;
                            if (this.f_dic_card_violations.ContainsKey(l_card))
                            {
                                l_transViolation = this.f_dic_card_violations[l_card];
                                l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                                l_transViolation.Update();
                                return null;
                            }
                            l_transViolation = this.CreateViolation(this.ViolationType, this.Transaction);
                            l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                            this.f_dic_card_violations.Add(l_card, l_transViolation);
                            return l_transViolation;
                        }
                    }
                    else
                    {
                        this.f_dic_cards.Add(l_card, 1);
                        this.f_dic_card_trans.Add(l_card, new List<Guid> { this.Transaction.ID });
                        return null;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Мошеннтичество кассира т.е. начисление бонусов с целью обмана налоговой т.к выдачя бонусной карты предоставляет скидку
    /// Внимание! Основные конфигурационные параметры данного класса лежат в таблице psdbscenario
    /// Планируется осовременивание данного подхода, с тем чтобы каждый сценарий позволял хранить
    /// свои конфигурационные параметры.
    /// Посление сценария : Начисление бонусов
    /// </summary>
    [PSDBAutoCreate(false)]
    public sealed class PSSCNTorvezaFraudBonus : PSSCNStream
    {
        /// <summary>
        /// Максимальное количество применений одной карты в день
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Допустимое количество применений карты за день")]
        public int MaxCount { get; set; }

        /// <summary>
        /// Конструктор сценария
        /// </summary>
        public PSSCNTorvezaFraudBonus()
            : base("PSSCNTorvezaFraudBonus", 2004,
            "Начисление бонусов", 1,
            "Автоматическиие",

            "Кассир не спрашивает у покупателя, есть ли у него бонусная карта, а умышленно затягивает паузу перед закрытием чека и выдачей чека покупателю. \r\nКогда покупатель уходит, кассир использует свою бонусную карту и получает бонусы (например, 20% от стоимости чека ). Таким образом, кассир крадет бонусы покупателя  \r\n")
        {
            this.MaxCount = 2;
        }

        /// <summary>
        /// Создает контекст подсчета
        /// </summary>
        /// <param name="cash">Касса</param>
        /// <returns></returns>
        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        /// <summary>
        /// Контекст подсчета
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Списка карт
            /// </summary>
            private Dictionary<string, int> f_dic_cards;
            /// <summary>
            /// Последняя транзакция
            /// </summary>
            private PSDBTransaction f_last_trans;

            /// <summary>
            /// Транзакция начисления бонусов в текущем чеке
            /// </summary>
            private PSDBTransaction f_bonus;
            /// <summary>
            /// Счетчик карт и транзакция на этой карте
            /// </summary>
            private Dictionary<string, List<Guid>> f_dic_card_trans;

            /// <summary>
            /// Нарушения по картам
            /// </summary>
            private Dictionary<string, PSDBViolation> f_dic_card_violations;

            /// <summary>
            /// Владелец контекста
            /// </summary>
            public new PSSCNTorvezaFraudBonus Owner
            {
                get { return (PSSCNTorvezaFraudBonus)base.Owner; }
            }

            /// <summary>
            /// Конструктор контекста подсчета
            /// </summary>
            /// <param name="owner">Сценарий, выполняющий подсчет</param>
            /// <param name="cash">Касса для подсчета</param>
            public Context(PSSCNTorvezaFraudBonus owner, PSDBCash cash)
                : base(owner, cash)
            {
                this.f_dic_cards = new Dictionary<string, int>();
                this.f_dic_card_trans = new Dictionary<string, List<Guid>>();
                this.f_dic_card_violations = new Dictionary<string, PSDBViolation>();

            }
            /// <summary>
            /// Производит подсчет
            /// </summary>
            /// <returns>Созданное нарушения</returns>
            protected override PSDBViolation Run()
            {
                int l_cnt;
                String l_card;
                while (true)
                {
                    // ожидаем транзакцию для обработки
                    this.Wait();

                    // проверяем не закончился ли день
                    if (this.f_last_trans != null)
                    {
                        // The day is checked before the check-boundary reset, so a new day's first
                        // transaction clears the counters even if it is a start or end of check.
                        if (this.f_last_trans.Date.Day != this.Transaction.Date.Day)
                        {
                            this.f_dic_cards.Clear();
                            this.f_dic_card_trans.Clear();
                            this.f_dic_card_violations.Clear();
                        }
                    }

                    //  проверяем не новый ли этов чек
                    if (this.Transaction.OperType == OperType.КонецДокумента || this.Transaction.OperType == OperType.НачалоДокумента)
                    {
                        // Clearing this at the start or end of a check lets the next check be
                        // counted once again.
                        this.f_bonus = null;
                    }

                    // проверяем не бонусная ли карта у покупателя
                    if (this.Transaction.OperType != OperType.НачислениеБонусов && (this.Transaction.OperType != OperType.ОплатаВыплата || this.Transaction.CardType != PSDBCardType.Credit))
                    {
                        return null;
                    }

                    // Only the first qualifying transaction in a check is counted. Later ones in
                    // the same check are ignored until a start or end of check clears f_bonus.
                    if (this.f_bonus != null) return null;

                    this.f_bonus = this.Transaction;

                    l_card = this.Transaction.CardNumber;

                    // увеличиваем сч
                    // если что создаем новый
                    if (this.f_dic_cards.TryGetValue(l_card, out l_cnt))
                    {
                        List<Guid> f_t = this.f_dic_card_trans[l_card];
                        f_t.Add(this.Transaction.ID);
                        this.f_dic_card_trans[l_card] = f_t;
                        l_cnt++;
                        this.f_dic_cards[l_card] = l_cnt;
                        this.f_last_trans = this.Transaction;
                        // проверяем не конец ли
                        if (l_cnt > this.Owner.MaxCount) break;
                    }
                    else
                    {
                        this.f_dic_cards.Add(l_card, 1);
                        this.f_dic_card_trans.Add(l_card, new List<Guid> { this.Transaction.ID });
                        this.f_last_trans = this.Transaction;
                        return null;
                    }
                }

                // конечная точка запускаем мошенничетва
                // создаем нарушение
                if (this.f_dic_card_violations.ContainsKey(l_card))
                {
                    PSDBViolation l_violationn_old = this.f_dic_card_violations[l_card];
                    l_violationn_old.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                    l_violationn_old.Update();
                    return null;
                }
                // The violation is anchored on the current transaction. All of the card's counted
                // transactions for the day are attached.
                PSDBViolation l_transViolation = this.CreateViolation(this.ViolationType, this.Transaction);
                l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                this.f_dic_card_violations.Add(l_card, l_transViolation);
                return l_transViolation;
            }

        }

    }

    /// <summary>
    /// Частичная оплата слриптов добавление бонусов
    /// Внимание! Основные конфигурационные параметры данного класса лежат в таблице psdbscenario
    /// Планируется осовременивание данного подхода, с тем чтобы каждый сценарий позволял хранить
    /// свои конфигурационные параметры.
    /// Посление сценария : Частичная оплата бонусами
    /// </summary>
    [PSDBAutoCreate(false)]
    public sealed class PSSCNTorvezaPayBonus : PSSCNStream
    {
        /// <summary>
        /// Максимальное количество применений одной карты в день
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Допустимое количество применений карты за день")]
        public int MaxCount { get; set; }

        /// <summary>
        /// Конструктор сценария
        /// </summary>
        public PSSCNTorvezaPayBonus()
            : base("PSSCNTorvezaPayBonus", 2005,
            "Частичная оплата бонусами", 1,
            "Автоматическиие",
            "Кассир умышленно затягивает паузу перед закрытием чека и выдачей чека покупателю. Когда покупатель уходит, кассир использует свою бонусную карту, \r\nчтобы частично покрыть стоимость товара бонусами со своей бонусной карты. По сути, кассир монетизирует свои бонусы.")
        {
            this.MaxCount = 2;
        }
        /// <summary>
        /// Создает контекст подсчета
        /// </summary>
        /// <param name="cash">Касса</param>
        /// <returns></returns>
        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        /// <summary>
        /// Контекст подсчета
        /// </summary>
        private sealed class Context : PSSCNStreamContext
        {
            /// <summary>
            /// Списка карт
            /// </summary>
            private Dictionary<string, int> f_dic_cards;
            /// <summary>
            /// Счетчик карт и транзакция на этой карте
            /// </summary>
            private Dictionary<string, List<Guid>> f_dic_card_trans;

            /// <summary>
            /// Нарушения по картам
            /// </summary>
            private Dictionary<string, PSDBViolation> f_dic_card_violations;
            /// <summary>
            /// Последняя транзакция
            /// </summary>
            private PSDBTransaction f_last_trans;
            /// <summary>
            /// Транзакция пототекущего расчета бонусами
            /// </summary>
            private PSDBTransaction f_bonuspay;
            /// <summary>
            /// Владелец контекста
            /// </summary>
            public new PSSCNTorvezaPayBonus Owner
            {
                get { return (PSSCNTorvezaPayBonus)base.Owner; }
            }

            /// <summary>
            /// Конструктор контекста подсчета
            /// </summary>
            /// <param name="owner">Сценарий, выполняющий подсчет</param>
            /// <param name="cash">Касса для подсчета</param>
            public Context(PSSCNTorvezaPayBonus owner, PSDBCash cash)
                : base(owner, cash)
            {
                this.f_dic_cards = new Dictionary<string, int>();
                this.f_dic_card_trans = new Dictionary<string, List<Guid>>();
                this.f_dic_card_violations = new Dictionary<string, PSDBViolation>();
            }
            /// <summary>
            /// Производит подсчет
            /// </summary>
            /// <returns>Созданное нарушения</returns>
            protected override PSDBViolation Run()
            {
                // ожидаем транзакцию для обработки
                this.Wait();

                // проверяем не новый ли это чек
                if (this.Transaction.OperType == OperType.НачалоДокумента || this.Transaction.OperType == OperType.КонецДокумента)
                {
                    this.f_bonuspay = null;
                }

                // проверяем не закончился ли день
                if (this.f_last_trans != null)
                {
                    // The per-card state resets on a change of day-of-month. f_bonuspay is kept
                    // and is cleared only at check boundaries.
                    if (this.f_last_trans.Date.Day != this.Transaction.Date.Day)
                    {
                        this.f_dic_cards.Clear();
                        this.f_dic_card_trans.Clear();
                        this.f_dic_card_violations.Clear();
                    }
                }

                // если не продажа
                // обновляем последнюю транзакцию и выходим
                if (this.Transaction.OperType != OperType.ОплатаВыплата)
                {
                    this.f_last_trans = this.Transaction;
                    return null;
                }

                int l_cnt;

                if (this.Transaction.PayType == PSDBPayType.BonusCard)
                {
                    // Only the first bonus payment in a check is counted. Extra bonus lines in the
                    // same check are ignored until the check boundary clears f_bonuspay.
                    if (this.f_bonuspay != null) return null;

                    this.f_bonuspay = this.Transaction;

                    this.f_last_trans = this.Transaction;
                    String l_card = this.Transaction.CardNumber;
                    if (this.f_dic_cards.TryGetValue(l_card, out l_cnt))
                    {
                        List<Guid> f_t = this.f_dic_card_trans[l_card];
                        f_t.Add(this.Transaction.ID);
                        f_dic_card_trans[l_card] = f_t;
                        l_cnt++;
                        this.f_dic_cards[l_card] = l_cnt;
                        // With MaxCount 2, the third check per day that has a bonus payment on the
                        // same card raises the violation. Later ones update that same violation.
                        if (l_cnt > this.Owner.MaxCount)
                        {
                            PSDBViolation l_transViolation;
                            if (this.f_dic_card_violations.ContainsKey(l_card))
                            {
                                l_transViolation = this.f_dic_card_violations[l_card];
                                l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                                l_transViolation.Update();
                                return null;
                            }
                            l_transViolation = this.CreateViolation(this.ViolationType, this.Transaction);
                            l_transViolation.SetRelatedTrans(f_dic_card_trans[l_card].ToArray());
                            this.f_dic_card_violations.Add(l_card, l_transViolation);
                            return l_transViolation;
                        }
                    }
                    else
                    {
                        this.f_dic_cards.Add(l_card, 1);
                        this.f_dic_card_trans.Add(l_card, new List<Guid> { this.Transaction.ID });
                        return null;
                    }
                }
                return null;
            }
        }
    }
}
