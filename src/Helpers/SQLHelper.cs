/*
 * Holds the SQL text for stock, batch and ledger reports as static format strings, and runs no
 * queries itself. A caller fills the composite-format placeholders, such as {0} for an item or
 * head id and {1} and {2} for a date range. Purchase rows carry type P, O or R, and sales rows
 * carry type S or C. The stock queries add O, P and C and subtract R and S. The two ledger queries
 * return the same seven columns (date, particular, credit, debit, Head_Id, vrano, vratype), and
 * the opening-balance query returns them in the same order.
 */
using System.Linq;
using Business.Entities;
using System.Windows.Controls;
using System.Windows;

namespace InventoryPlus.Helpers
{
    /// <summary>
    /// Only static string fields, so there is no shared state beyond the strings themselves, which
    /// are public and not readonly.
    /// </summary>
    public static class SQLHelper
    {        

        /// <summary>
        /// Net quantity on hand for item {0} over all dates, as a single qty row. A sum over no
        /// rows is NULL, so each ifnull turns a missing type into 0. Example: O=10, P=5, R=2, S=4,
        /// C=1 gives 10+5-2-4+1 = 10. An item with no rows at all gives 0, not NULL.
        /// </summary>
        public static string SQL_Stock_by_QTY = "select ifnull(O,0)+ifnull(P,0)-ifnull(R,0)-ifnull(S,0)+ifnull(C,0) as qty from " +
        " ( SELECT " +
        " (select sum(purchase_Invoice.qty) " +
        " FROM purchase_Invoice" +
        " WHERE item_id={0} and type='P') as P," +
        " (select sum(purchase_Invoice.qty) " +
        " FROM purchase_Invoice" +
        " WHERE item_id={0} and type='O') as O, " +
        " (select sum(purchase_Invoice.qty) " +
        " FROM purchase_Invoice" +
        " WHERE item_id={0} and type='R') as R " +
        ", (select sum(sales_Invoice.qty) AS qty" +
        "                                        FROM sales_Invoice" +
        "                                        WHERE item_id={0}  and type='S') as S," +
        "(select sum(sales_Invoice.qty) AS qty" +
        "                                        FROM sales_Invoice" +
        "                                        WHERE item_id={0}  and type='C') as C )" +
        " stockbyQty";
        /// <summary>
        /// Returns one row per type in the fixed order O, P, R, S, C. Each branch is an aggregate
        /// without GROUP BY, so it yields a row even when nothing matches, and the result always
        /// has five rows. The rate column is the sum of qty*rate, that is an amount, not a unit
        /// rate. O rows ignore the {1}..{2} date range and the other four types are filtered by
        /// bill_dt. {3} is only echoed back as batch_no and does not filter anything. The caller
        /// must apply the signs itself.
        /// </summary>
        public static string SQL_Stock_by_QTY_Amount = "select * from " +
" ( select ifnull(sum(purchase_Invoice.qty),0) as qty, ifnull(sum(purchase_Invoice.qty*purchase_Invoice.rate ),0) as rate , 'O' as type, '{3}' as batch_no " +
                                "  FROM purchase_Invoice WHERE item_id={0} and type='O' union all " +
                                "                                        SELECT  ifnull(sum(purchase_Invoice.qty),0) as qty,  ifnull(sum(purchase_Invoice.qty*purchase_Invoice.rate),0) as rate, 'P' as type, '{3}' as batch_no " +
                                "  FROM purchase_Invoice WHERE item_id={0} and type='P' and date(bill_dt) between date('{1}') and  date('{2}') " +
                                "  union all " +
                                "                                        select ifnull(sum(purchase_Invoice.qty),0) as qty, ifnull(sum(purchase_Invoice.qty*purchase_Invoice.rate),0) as rate, 'R' as type, '{3}' as batch_no " +
                                "   FROM purchase_Invoice WHERE item_id={0} and type='R'  and date(bill_dt) between date('{1}') and  date('{2}') " +
                                "                                        union all " +
                                "                                        select ifnull(sum(sales_Invoice.qty),0) AS qty, ifnull(sum(sales_Invoice.qty*sales_Invoice.rate),0) AS rate, 'S' as type, '{3}' as batch_no " +
                                "  FROM sales_Invoice  WHERE item_id={0}  and type='S'  and date(bill_dt) between date('{1}') and  date('{2}') " +
                                "                                        union all " +
                                "                                        select ifnull(sum(sales_Invoice.qty),0) AS qty, ifnull(sum(sales_Invoice.qty * sales_Invoice.rate),0) AS rate, 'C' as type, '{3}' as batch_no " +
                                "  FROM sales_Invoice WHERE item_id={0}  and type='C' and date(bill_dt) between date('{1}') and  date('{2}') " +
                                " ) ";



        /// <summary>
        /// Per-type quantity sums for item {0}, one row per type found in either table. Unlike
        /// SQL_Stock_by_QTY, a type with no rows is simply absent, not 0, so callers must treat a
        /// missing type as zero. UNION also removes rows that are exact duplicates.
        /// </summary>
        public static string SQL_Stock_by_QTY_GroupByType = "SELECT DISTINCT type, sum(purchase_Invoice.qty) AS qty" +
" FROM purchase_Invoice" +
" WHERE item_id={0}" +
" GROUP BY type UNION SELECT DISTINCT type, sum(sales_Invoice.qty) AS qty" +
" FROM sales_Invoice" +
" WHERE item_id={0}" +
" GROUP BY type";

        /// <summary>
        /// {1} and {2} are placed unquoted, so the caller must pass a ready SQL literal, such as a
        /// quoted batch number. Only the column side is trimmed, so the passed batch text must
        /// already be trimmed. Purchase rows report mrp as lc and rate as tprice. Sales rows report
        /// mrp for both, so their tprice is not a sale rate.
        /// </summary>
        public static string SQL_Stock_by_QTY_Batch = "SELECT DISTINCT type,sum(purchase_Invoice.qty) AS qty,mrp as lc,rate as tprice" +
                                            " FROM purchase_Invoice" +
                                            " WHERE item_id={0} and trim(batch_no) = {1}  and mrp =  {2} GROUP BY type,lc,rate UNION SELECT DISTINCT type, sum(sales_Invoice.qty) AS qty,mrp as lc,mrp as tprice" +
                                            " FROM sales_Invoice" +
                                            " WHERE item_id={0} and  trim(batch_no) =  {1} and  mrp = {2} GROUP BY type,mrp";

        /// <summary>
        /// Lists every batch of item {0} that still has stock. The inner rst set collects batch,
        /// batch date, mrp and source invoice from O/P purchases and C sales, where sales rows
        /// point back to the purchase through purchase_no and purchase_dt. For each rst row, a
        /// correlated subquery applies the O+P-R-S+C formula, limited to that same batch, date, mrp
        /// and invoice. The outer qty&gt;0 drops fully sold or returned lots. Example: purchased
        /// 10, sold 10 leaves 0, so the row is omitted.
        /// </summary>
        public static string SQL_Stock_by_QTY_AllBatch = "select distinct rst.batch_no, date(rst.batch_dt) as batch_dt, rst.mrp, rst.inv_no, date(rst.inv_dt) as inv_dt, " +
            " (select ifnull(O,0)+ifnull(P,0)-ifnull(R,0)-ifnull(S,0)+ifnull(C,0) from " +
                                            " ( SELECT " +
        " (select sum(purchase_Invoice.qty) " +
        " FROM purchase_Invoice" +
        " WHERE item_id={0} and type='P' and mrp=rst.mrp and batch_no = rst.batch_no and date(batch_dt)=rst.batch_dt and bill_no=rst.inv_no and date(bill_dt)=rst.inv_dt) as P," +
        " (select sum(purchase_Invoice.qty) " +
        " FROM purchase_Invoice" +
        " WHERE item_id={0} and type='O'  and mrp=rst.mrp and batch_no = rst.batch_no and date(batch_dt)=rst.batch_dt and bill_no=rst.inv_no and date(bill_dt)=rst.inv_dt) as O, " +
        " (select sum(purchase_Invoice.qty) " +
        " FROM purchase_Invoice" +
        " WHERE item_id={0} and type='R'  and mrp=rst.mrp  and batch_no = rst.batch_no and date(batch_dt)=rst.batch_dt and bill_no=rst.inv_no and date(bill_dt)=rst.inv_dt) as R " +
        ", (select sum(sales_Invoice.qty) AS qty FROM sales_Invoice" +
        "  WHERE item_id={0}  and type='S'  and mrp=rst.mrp and batch_no = rst.batch_no and date(batch_dt)=rst.batch_dt and purchase_no=rst.inv_no and date(purchase_dt)=rst.inv_dt) as S," +
        "(select sum(sales_Invoice.qty) AS qty" +
        "                                        FROM sales_Invoice" +
        "  WHERE item_id={0}  and type='C'   and mrp=rst.mrp and batch_no = rst.batch_no and date(batch_dt)=rst.batch_dt and purchase_no=rst.inv_no and date(purchase_dt)=rst.inv_dt ) as C )) as qty " +
        " from (" +
                                            "SELECT  DISTINCT batch_no,date(batch_dt) as batch_dt, mrp,rate,bill_no as inv_no, date(bill_dt) as inv_dt" +
                                            "                                        FROM purchase_Invoice" +
                                            "                                        WHERE item_id={0} and (type='O' or type='P')  GROUP BY batch_no,batch_dt, mrp  " +
                                            "UNION  SELECT DISTINCT  batch_no,date(batch_dt) as batch_dt, mrp,rate,purchase_no as inv_no, date(purchase_dt) as inv_dt" +
                                            "                                        FROM sales_Invoice" +
                                            "                                        WHERE item_id={0} and type='C'  GROUP BY batch_no, mrp" +
                                            " order by batch_no,batch_dt, mrp   ) as rst where qty>0";

        /// <summary>
        /// Distinct batch_no and mrp pairs for item {0}. Purchases count only when their type is P
        /// or O, while sales of any type count. UNION then removes pairs that appear in both
        /// tables.
        /// </summary>
        public static string SQL_GetBatchNo_by_Item= "SELECT DISTINCT  (purchase_Invoice.batch_no)  AS batch_no,mrp" +
 " FROM purchase_Invoice" +
 " WHERE item_id={0} and (type='P' or type='O')   GROUP BY batch_no,mrp UNION SELECT DISTINCT (sales_Invoice.batch_no)  AS batch_no,mrp" +
 " FROM sales_Invoice" +
 " WHERE item_id={0}    GROUP BY batch_no,mrp";


        /// <summary>
        /// Finds the item ids that use batch {0}. Here the placeholder sits inside quotes and both
        /// sides are trimmed, so the caller passes raw batch text. Matches come from P/O purchases
        /// and C sales only. An item found in both tables appears once because of UNION.
        /// </summary>
        public static string SQL_GetBarcodeByBatchNo = "SELECT DISTINCT Item_Id  AS item FROM purchase_Invoice" +
                                                        " WHERE trim(batch_no)=trim('{0}') and (type='P' or type='O')   GROUP BY item UNION SELECT DISTINCT sales_Invoice.Item_Id  AS item" +
                                                        " FROM sales_Invoice  WHERE trim(batch_no)=trim('{0}') and (type='C') GROUP BY item;";



        /// <summary>
        /// Same sign rule as SQL_Stock_by_QTY but over qty*rate, giving a value rather than a
        /// count. Each type is valued at its own recorded rates. Example: O 10 at 5 = 50, P 4 at 6
        /// = 24, S 3 at 8 = 24 gives 50+24-24 = 50. An item with no rows gives 0.
        /// </summary>
        public static string SQL_Item_Stockvalue = "select ifnull(O,0)+ifnull(P,0)-ifnull(R,0)-ifnull(S,0)+ifnull(C,0) as stockvalue from " +
" ( SELECT " +
" (select sum(purchase_Invoice.qty*purchase_Invoice.rate) " +
" FROM purchase_Invoice" +
" WHERE item_id={0} and type='P') as P," +
" (select sum(purchase_Invoice.qty*purchase_Invoice.rate) " +
" FROM purchase_Invoice" +
" WHERE item_id={0} and type='O') as O, " +
" (select sum(purchase_Invoice.qty*purchase_Invoice.rate) " +
" FROM purchase_Invoice" +
" WHERE item_id={0} and type='R') as R " +
", (select sum(sales_Invoice.qty*sales_Invoice.rate) AS amt" +
"                                            FROM sales_Invoice" +
"                                            WHERE item_id={0}  and type='S') as S, (select sum(sales_Invoice.qty*sales_Invoice.rate) AS amt" +
"                                            FROM sales_Invoice" +
"                                            WHERE item_id={0}  and type='C') as C ) stockval";

        /// <summary>
        /// Sold quantity of item {0} per batch, counting only S rows. The grouping is by batch_no
        /// alone. The other selected columns (batch date, mrp, rate, invoice) are not grouped, so
        /// each shows the value of one row in that batch.
        /// </summary>
        public static string SQL_GetBatchInSalesInvoice = "SELECT DISTINCT batch_no,date(batch_dt) as batch_dt, mrp,rate,purchase_no as inv_no,date(purchase_dt)  as inv_dt, sum(sales_Invoice.qty) AS qty FROM sales_Invoice " +
" WHERE Item_Id={0} and (type='S') " +
" GROUP BY batch_no";


        /// <summary>
        /// Opening-balance row for head {0}. The date is taken from Period of the first company
        /// row. ob goes to credit when obtype is CR and to debit when it is DB; any other obtype
        /// gives 0 on both sides. vrano is 0 and vratype is OB. If head {0} does not exist, no row
        /// is returned.
        /// </summary>
        public static string SQLTraderTransactionOB = "select " +
        " (select date(Period) from company limit 1) as date, 'OB' as particular, " +
        " (Case WHEN obtype='CR' THEN ob " +
        " ELSE 0 END) as credit, " +
        " (Case WHEN obtype='DB' THEN ob " +
        " ELSE 0 END) as debit, " +
        " Id as Head_Id,0 as vrano,'OB' vratype" +
        " from Heads where Id={0}";

        /// <summary>
        /// Statement of head {0} between dates {1} and {2}, ordered by date. Each part starts with
        /// a -- line comment ended by \r\n. Without that line break, the comment would run on and
        /// swallow the rest of the query. Purchases credit the party and purchase returns debit it.
        /// Sales, their cash, cheque and card receipts, and sales returns are included only when
        /// the head's group is not 20. Cashbook entries for the head are added as they are stored.
        /// Example: a sale with net 1000, cheque 300 and cash 200 gives a debit of 1000, then
        /// credits of 300 and 200. For cheque and card rows, the &gt;0 test uses the plain sum, so
        /// a NULL in either column drops the row.
        /// </summary>
        public static string SQLTraderTransaction = " --party purchase transaction\r\n" +
                            " select * from (" +
                            " select date(bill_dt) as date, ('P. Inv No. '||CAST(bill_no as text)) as particular, net_amount as credit, 0 as debit,  Head_Id, bill_no as vrano,'IP' as vratype from Purchase_header where Head_Id={0} and type='P'  and date(bill_dt) between date('{1}') and  date('{2}')  union all" +
                            "" +

                            " --party purchase return transaction\r\n" +
                            " select date(bill_dt) as date, ('P. R. Inv No. '||CAST(bill_no as text)) as particular, 0 as credit, net_amount as debit,  Head_Id, bill_no as vrano,'IR' as vratype from Purchase_header where Head_Id={0} and type='R'  and date(bill_dt) between date('{1}') and  date('{2}')  union all" +
                            "" +

                            " --customer sales transaction\r\n" +
                            " select date(bill_dt) as date, ('S. Bill No. '||CAST(bill_no as text)) as particular, 0 as credit, net_amount as debit,  Head_Id, CAST(bill_no as text) as vrano,'S' as vratype from sales_header where Head_Id={0} and type='S' and Head_Id in (select h.Id from Heads h inner join Heads_groups g on h.Group_Id=g.Id where g.Id<>20 and h.Id={0}) and date(bill_dt) between date('{1}') and  date('{2}')  union all" +
                            "" +

                            " --cheque and credit card paid for sale\r\n" +
                            " select date(bill_dt) as date, ((CASE WHEN ifnull(cheque_amt,0)>0 THEN 'Cheque : '|| CAST(cheque_amt as text) || ' ' else '' END)  || (CASE WHEN ifnull(creditcard_amt,0)>0 THEN 'Credit Card : '|| CAST(creditcard_amt as text) else '' END)  ||  ' - S. Bill No. '||CAST(bill_no as text)) as particular, (cheque_amt+creditcard_amt) as credit, 0 as debit, Head_Id, CAST(bill_no as text) as vrano,'S' as vratype from sales_header where Head_Id={0}  and Head_Id in (select Id from Heads where Id={0} and Group_Id!=20) and type='S' and (cheque_amt+creditcard_amt)>0  and date(bill_dt) between date('{1}') and  date('{2}')  union all" +
                            "" +


                            " --Sales ledger Partial cash paid\r\n" +
                            " select date(bill_dt) as date,((CASE WHEN ifnull(cash_amt,0)>0 THEN 'Cash Paid : '|| CAST(cash_amt as text) || ' ' else '' END)  ||  ' - S. Bill No. '||CAST(bill_no as text)) as particular, sum(cash_amt) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh where cash_amt>0  and type='S' and sh.Head_Id in (select h.Id from Heads h inner join Heads_groups g on h.Group_Id=g.Id where g.Id<>20 and h.Id={0}) and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all" +

                            " --Sales return ledger Partial cash paid\r\n" +
                            " select date(bill_dt) as date,((CASE WHEN ifnull(cash_amt,0)>0 THEN 'Cash Paid : '|| CAST(cash_amt as text) || ' ' else '' END)  ||  ' - Sales Return. Bill No. '||CAST(bill_no as text)) as particular, 0 as credit, sum(cash_amt) as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh where cash_amt>0  and type='C' and sh.Head_Id in (select h.Id from Heads h inner join Heads_groups g on h.Group_Id=g.Id where g.Id<>20 and h.Id={0}) and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all" +
                            "" +

                           " --customer sales return transaction\r\n" +
                            " select date(bill_dt) as date, ('S. Return Bill No. '||CAST(bill_no as text)) as particular, net_amount as credit, 0 as debit,  Head_Id, CAST(bill_no as text) as vrano,'C' as vratype from sales_header where Head_Id={0} and type='C' and Head_Id in (select h.Id from Heads h inner join Heads_groups g on h.Group_Id=g.Id where g.Id<>20 and h.Id={0}) and date(bill_dt) between date('{1}') and  date('{2}')  union all" +
                            "" +

                            " --cheque and credit card paid for sale return\r\n" +
                            " select date(bill_dt) as date, ((CASE WHEN ifnull(cheque_amt,0)>0 THEN 'Cheque : '|| CAST(cheque_amt as text) ||' ' else '' END)  || (CASE WHEN ifnull(creditcard_amt,0)>0 THEN ' Credit Card : '|| CAST(creditcard_amt as text) else '' END)  ||  ' - Sales Return. Bill No. '||CAST(bill_no as text)) as particular, 0 as credit, (cheque_amt+creditcard_amt) as debit, Head_Id, CAST(bill_no as text) as vrano,'C' as vratype from sales_header where Head_Id={0}  and Head_Id in (select Id from Heads where Id={0} and  Group_Id!=20) and type='C' and (cheque_amt+creditcard_amt)>0  and date(bill_dt) between date('{1}') and  date('{2}')  union all" +
                            " --get all account cash book entry\r\n" +
                            " select date(date) as date, particular as particular, ifnull(credit,0) as credit, ifnull(debit,0) as debit,  Head_Id, vrano, vratype from cashbook where Head_Id={0}  and date(date) between date('{1}') and  date('{2}') ) order by date ";


        /// <summary>
        /// Statement for the special head {0}, such as a purchase, sales, VAT, cash, rounding or
        /// other-bank head, between dates {1} and {2}, with no opening balance. Item branches pick
        /// items whose group, or whose own vat_head_Id, names {0}, and total them per bill and
        /// type. The sales value is ROUND(rate*qty - qty*discount, 2); for example, rate 2.5, qty 3
        /// and discount 0.5 give 6.00. Branches joined with defaults return rows only when the
        /// defaults row names {0} as the cash, rounding or add-other head. A negative rounded_amt
        /// is summed as a debit, while a positive one is credited as its absolute value.
        /// </summary>
        public static string SQLInvoiceSplTransaction = "--purchase ledger for purchase head\r\n" +
                            " select * from (select date(bill_dt) as date,  0 as credit, sum(ROUND(rate*qty,2)+ifnull(vat_amt,0)) as debit,  Head_Id, bill_no  as vrano, type as vratype from Purchase_invoice pi where Item_Id in (select i.Id from Items i inner join Item_groups ig on i.gpname=ig.group_name where ig.purchase_Head_Id={0} or ig.purchaseReturn_Head_Id={0} ) and  date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type      union all " +
                            "" +

                            " --purchase ledger for Cash head \r\n" +
                            " select date(bill_dt) as date, 0 as credit, cash as debit,  Head_Id, bill_no as vrano,type as vratype from Purchase_header sh, defaults where cash>0 and defaults.cashaccount_head={0}  and date(bill_dt) between date('{1}') and  date('{2}')  union all" +
                            "" +

                            " --Sales ledger for sales head\r\n" +
                            " select date(bill_dt) as date, sum(ROUND((rate*qty)-(qty*ifnull(discount,0)),2)) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text) as vrano, type as vratype from sales_invoice si where Item_Id in (select i.Id from Items i inner join Item_groups ig on i.gpname=ig.group_name where ig.sales_Head_Id={0} or ig.SalesReturn_Head_Id={0} ) and  date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type      union all " +
                            " --Sales ledger for vat head\r\n" +
                            " select date(bill_dt) as date, sum(ROUND(ifnull(vat_amt,0),2)) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text) as vrano, type as vratype from sales_invoice si where Item_Id in (select i.Id from Items i where i.vat_head_Id={0} ) and  date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all " +

                            " --Sales ledger Partial cash paid\r\n" +
                            " select date(bill_dt) as date, sum(cash_amt) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where cash_amt>0 and defaults.cashaccount_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type  union all" +
                            "" +

                            " --Sales ledger Rounded amount\r\n" +
                            " select date(bill_dt) as date, 0 as credit, sum(rounded_amt) as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where rounded_amt<0 and defaults.roundamt_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type union all" +
                            " select date(bill_dt) as date, sum(abs(rounded_amt)) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where rounded_amt>0 and defaults.roundamt_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type union all" +

                            " --Sales ledger Add other bank amount\r\n" +
                            " select date(bill_dt) as date, sum(bank_other_amt) as credit, 0 as debit,  {0} as Head_Id, CAST(bill_no as text)  as vrano, type as vratype from  Sales_header sh, defaults where bank_other_amt>0 and defaults.addother_head={0} and date(bill_dt) between date('{1}') and  date('{2}')  group by bill_no, type )  order by date";
    }
}
