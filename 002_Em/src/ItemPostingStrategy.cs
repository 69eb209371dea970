/*
 * Posts one stock transaction into an item's running totals, adding quantities and values to
 * counters on the item record, its storage record, and, when the license enables them, its lot,
 * serial-number and dimension-combination records. The caller fills the public fields with the
 * transaction figures, plus one flag pair and a sign for each category, then calls Run with
 * forwards true to apply the posting or false to reverse it. Every delta is multiplied by mul (+1
 * or -1), so a reversal with the same settings subtracts exactly what the forward run added.
 * IsOutboundTxn chooses between the Ex/C counters and the Eis/V counters. Monthly strings are
 * updated through QuarofenStr.IncreaseMonthlySum: outbound uses slot Month-1 and inbound uses
 * Month-1+12. Each record is loaded, changed in memory, and then saved with Update, or with Insert
 * if it was just created.
 */
using System;
using System.IO;
using EvriRio;

namespace Em
  {
  class ItemPostingStrategy
    {
    /// <summary>
    /// Supplies every table used by Run: Items, ItemStorages, ItemLots, ItemSerialNums,
    /// ItemDimensions, the Artabl dimension groups and the license flags.
    /// </summary>
    EmDatabase database;

    /// <summary>
    /// Item code of the record being posted; when it is null or empty, Run returns without touching
    /// anything.
    /// </summary>
    public string Item;
    /// <summary>
    /// Lot code; it is used only when the ItemLots license flag is on and the code is non-empty.
    /// </summary>
    public string LotId;
    /// <summary>
    /// Comma-separated serial numbers, each of which is posted as one unit; blanks around and
    /// between entries are ignored.
    /// </summary>
    public string SerialNumsList;
    /// <summary>
    /// Storage code that, together with Item, keys the ItemStorage record.
    /// </summary>
    public string ApXvros;
    /// <summary>
    /// The three dimension codes together with Item key the ItemDimensions record; each code is
    /// checked against the item's group only when it is non-empty.
    /// </summary>
    public string DimColor;
    public string DimSize;
    public string Dim3D;
    /// <summary>
    /// Only Month is read, to pick the slot in the monthly sums; the full date is stored in the
    /// first and last dates.
    /// </summary>
    public DateTime TxnDate;
    public decimal TxnQty;
    public decimal TxnExtPrice;
    /// <summary>
    /// Read only by updateItem on inbound postings, for the VLianAj and VXondrAj values and for
    /// Cost; every other value uses TxnExtPrice.
    /// </summary>
    public decimal TxnExtPriceEpibared;
    public bool IsOutboundTxn;

    /// <summary>
    /// Each category has a Qty flag that gates adding TxnQty, a Val flag that gates adding a price,
    /// and a Sign that scales both; e.g. sign -1, forwards, TxnQty 5 gives a counter change of -5.
    /// </summary>
    public bool UpdateApografiQty;
    public bool UpdateApografiVal;
    public int ApografiSign;

    public bool UpdateOfferQty;
    public bool UpdateOfferVal;
    public int OfferSign;

    public bool UpdateOrderQty;
    public bool UpdateOrderVal;
    public int OrderSign;

    public bool UpdateDelApQty;
    public bool UpdateDelApVal;
    public int DelApSign;

    public bool UpdateLianikiQty;
    public bool UpdateLianikiVal;
    public int LianikiSign;

    public bool UpdateXondrikiQty;
    public bool UpdateXondrikiVal;
    public int XondrikiSign;

    /// <summary>
    /// This pair drives the Ytd totals and the Ypoloipa monthly strings.
    /// </summary>
    public bool UpdateImportExportQty;
    public bool UpdateImportExportVal;   // also updates Cost
    public int ImportExportSign;


    public ItemPostingStrategy(EmDatabase database)
      {
      this.database = database;
      }


    // public members
    public void Run(bool forwards)
      {
      decimal unused_variable = 0.0M;
      // A throwaway local satisfies the ref parameter, so callers that don't need the promithia
      // total can ignore it.
      Run(forwards, ref unused_variable);
      }

    /// <summary>
    /// items_prom_amt is only added to and never reset, so a caller can sum it across many
    /// postings. Records are saved one by one in this order: item, storage, lot, serials,
    /// dimensions. An exception from a missing lot, serial or dimension group comes after the
    /// earlier records have already had Update or Insert called.
    /// </summary>
    public void Run(bool forwards, ref decimal items_prom_amt)
      {
      if (this.Item == null || this.Item.Length == 0)
        return;

      var item_rec = database.Items.LoadRec(Item);
      // A missing item is an error, whereas a missing storage record is created below.
      if (item_rec == null)
        throw new Exception("ItemPostingStrategy: Item \"" + Item + "\" Not Found");

      // update Item
      updateItem(item_rec, forwards, ref items_prom_amt);
      item_rec.Update();


      // update ItemStorage
      bool is_creating = false;
      // The first posting to an item/storage pair creates its record, so the counters start from
      // the record's defaults and then receive the first delta.
      var storage_rec = database.ItemStorages.LoadRec(ApXvros, Item);
      if (storage_rec == null)
        {
        storage_rec = (ItemStorageRec)database.ItemStorages.Create();
        storage_rec.Item = this.Item;
        storage_rec.ApxCode = this.ApXvros;
        is_creating = true;
        }
      updateItemStorage(storage_rec, forwards);
      // A new record must be inserted, since Update would target a row that doesn't exist yet.
      if (is_creating)
        storage_rec.Insert();
      else
        storage_rec.Update();


      // update ItemLot
      if (database.Environment.License.Special_ItemLots && LotId!=null && LotId.Length>0)
        {
        // Unlike storage, a lot record is never created here; it must already exist.
        var lot_rec = database.ItemLots.LoadRec(Item, LotId);
        if (lot_rec == null)
          throw new Exception("ItemPostingStrategy: Item Lot Not Found");

        updateItemLot(lot_rec, forwards);
        lot_rec.Update();
        }


      // update ItemSerialNums
      if (database.Environment.License.Special_ItemSerialNumbers && SerialNumsList!=null && SerialNumsList.Length>0)
        {
        // Trimming the whole list and then each entry means "A1, ,B2" posts A1 and B2 and skips
        // the blank. A repeated number such as "A1,A1" is loaded and updated twice.
        string[] nums = this.SerialNumsList.Trim().Split(',');
        foreach (string num in nums)
          if (num.Trim().Length != 0)
            {
            // The lookup key is the item plus the trimmed number; if no record matches, the method
            // throws.
            var rec = database.ItemSerialNums.LoadRec(this.Item, num.Trim());
            if (rec == null)
              throw new Exception("ItemPostingStrategy: Item with Serial Number '" + num.Trim() + "' Not Found");

            updateItemSerialNum(rec, forwards);
            rec.Update();
            }
        }


      // update ItemDimensions
      if (database.Environment.License.Special_ItemDimensions)
        {
        // The dimension record is touched only when at least one of the three codes is non-empty.
        bool has_dimensions = (DimColor != null && DimColor.Length > 0) || (DimSize != null && DimSize.Length > 0 || (Dim3D != null && Dim3D.Length > 0));
        if (has_dimensions)
          {
          // Every check returns at once for an empty entry code, so a posting with only a color
          // does not need a size or 3D group.
          verifyDimensionSupported(item_rec.Item, "χρωματολόγιο", database.Artabl.ItemColorGroups, item_rec.DimensionsColorGroup, DimColor);
          verifyDimensionSupported(item_rec.Item, "μεγεθολόγιο", database.Artabl.ItemSizeGroups, item_rec.DimensionsSizeGroup, DimSize);
          verifyDimensionSupported(item_rec.Item, "διαστασολόγιο", database.Artabl.Item3dDimGroups, item_rec.Dimensions3DGroup, Dim3D);

          is_creating = false;
          // Empty or null codes are kept as-is in the key, so a color-only posting keeps its own
          // record apart from a color-plus-size one.
          var dim_rec = database.ItemDimensions.LoadRec(this.Item, DimColor, DimSize, Dim3D);
          if (dim_rec == null)
            {
            dim_rec = (ItemDimensionsRec)this.database.ItemDimensions.Create();
            dim_rec.Item = Item;
            dim_rec.DimColor = DimColor;
            dim_rec.DimSize = DimSize;
            dim_rec.Dim3D = Dim3D;
            is_creating = true;
            }
          updateItemDimensions(dim_rec, forwards);

          if (is_creating)
            dim_rec.Insert();
          else
            dim_rec.Update();
          }
        }
      }






    // non-public members
    protected void updateItem(ItemRec item, bool forwards, ref decimal items_prom_amt)
      {
      // The sign of the whole posting: forwards adds and a reversal subtracts the same amounts.
      int mul = forwards ? 1 : -1;
      if (IsOutboundTxn)
        {
        if (UpdateApografiQty)
          item.ApExQty += TxnQty * (ApografiSign * mul);
        if (UpdateApografiVal)
          item.ApExAj += TxnExtPrice * (ApografiSign * mul);

        if (UpdateOfferQty)
          item.COfferQty += TxnQty * (OfferSign * mul);
        if (UpdateOfferVal)
          item.COfferAj += TxnExtPrice * (OfferSign * mul);

        if (UpdateOrderQty)
          item.COrderQty += TxnQty * (OrderSign * mul);
        if (UpdateOrderVal)
          item.COrderAj += TxnExtPrice * (OrderSign * mul);

        if (UpdateDelApQty)
          item.CDelApQty += TxnQty * (DelApSign * mul);
        if (UpdateDelApVal)
          item.CDelApAj += TxnExtPrice * (DelApSign * mul);

        if (UpdateLianikiQty)
          item.CLianQty += TxnQty * (LianikiSign * mul);
        if (UpdateLianikiVal)
          item.CLianAj += TxnExtPrice * (LianikiSign * mul);

        if (UpdateXondrikiQty)
          item.CXondrQty += TxnQty * (XondrikiSign * mul);
        if (UpdateXondrikiVal)
          item.CXondrAj += TxnExtPrice * (XondrikiSign * mul);


        // update item's monthly metrics (till and todate)
        if (UpdateLianikiQty || UpdateXondrikiQty)
          item.IstorikoQtys = QuarofenStr.IncreaseMonthlySum(item.IstorikoQtys, TxnDate.Month - 1, TxnQty * (XondrikiSign * mul), 3);
        // Both value categories add into the same IstorikoValues month slot. The promithia amount
        // is the price times the item's percentage, e.g. TxnExtPrice 200, Promithia 5, sign 1,
        // forwards gives 200 × 0.05 = +10.
        if (UpdateXondrikiVal)
          {
          item.IstorikoValues = QuarofenStr.IncreaseMonthlySum(item.IstorikoValues, TxnDate.Month - 1, TxnExtPrice * (XondrikiSign * mul), 3);
          items_prom_amt += TxnExtPrice * (item.Promithia / 100) * (XondrikiSign * mul);
          }
        if (UpdateLianikiVal)
          {
          item.IstorikoValues = QuarofenStr.IncreaseMonthlySum(item.IstorikoValues, TxnDate.Month - 1, TxnExtPrice * (LianikiSign * mul), 3);
          items_prom_amt += TxnExtPrice * (item.Promithia / 100) * (LianikiSign * mul);
          }


        // update first & last dates
        if (UpdateLianikiQty || UpdateLianikiVal ||
            UpdateXondrikiQty || UpdateXondrikiVal)
          {
          // MinValue marks "never set". The first date is written once and the last date on every
          // posting. mul is not applied here, so a reversal leaves both dates as they are.
          if (item.CFirstDate == DateTime.MinValue)
            item.CFirstDate = TxnDate;
          item.CLastDate = TxnDate;
          }


        // update Poloipa and ytd's
        if (UpdateImportExportQty)
          {
          // The Ytd total and the outbound month slot (Month-1, e.g. March gives index 2) receive
          // the same delta.
          item.YtdExQty += TxnQty * (ImportExportSign * mul);
          item.YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(item.YpoloipaQtys, TxnDate.Month - 1, TxnQty * (ImportExportSign * mul), 3);
          }
        if (UpdateImportExportVal)
          {
          item.YtdExAj += TxnExtPrice * (ImportExportSign * mul);
          item.YpoloipaValues = QuarofenStr.IncreaseMonthlySum(item.YpoloipaValues, TxnDate.Month - 1, TxnExtPrice * (ImportExportSign * mul), 2);
          }
        }


      // handle inbound Txn
      else
        {
        if (UpdateApografiQty)
          item.ApEisQty += TxnQty * (ApografiSign * mul);
        if (UpdateApografiVal)
          item.ApEisAj += TxnExtPrice * (ApografiSign * mul);

        if (UpdateOfferQty)
          item.VOfferQty += TxnQty * (OfferSign * mul);
        if (UpdateOfferVal)
          item.VOfferAj += TxnExtPrice * (OfferSign * mul);

        if (UpdateOrderQty)
          item.VOrderQty += TxnQty * (OrderSign * mul);
        if (UpdateOrderVal)
          item.VOrderAj += TxnExtPrice * (OrderSign * mul);

        if (UpdateDelApQty)
          item.VDelApQty += TxnQty * (DelApSign * mul);
        if (UpdateDelApVal)
          item.VDelApAj += TxnExtPrice * (DelApSign * mul);

        if (UpdateLianikiQty)
          item.VLianQty += TxnQty * (LianikiSign * mul);
        // Item-level inbound values use TxnExtPriceEpibared rather than TxnExtPrice.
        if (UpdateLianikiVal)
          item.VLianAj += TxnExtPriceEpibared * (LianikiSign * mul);

        if (UpdateXondrikiQty)
          item.VXondrQty += TxnQty * (XondrikiSign * mul);
        if (UpdateXondrikiVal)
          item.VXondrAj += TxnExtPriceEpibared * (XondrikiSign * mul);


        if (UpdateLianikiVal || UpdateXondrikiVal)
          {
          // Inbound promithia is computed from TxnExtPrice with XondrikiSign whichever of the two
          // value flags is set, and is added once even when both are set.
          items_prom_amt += TxnExtPrice * (item.Promithia / 100) * (XondrikiSign * mul);
          }


        // update first & last dates
        if (UpdateLianikiQty || UpdateLianikiVal ||
            UpdateXondrikiQty || UpdateXondrikiVal)
          {
          // Same first/last rule as outbound, on the V dates.
          if (item.VFirstDate == DateTime.MinValue)
            item.VFirstDate = TxnDate;
          item.VLastDate = TxnDate;
          }


        // update Poloipa, ytd & Cost
        if (UpdateImportExportQty)
          {
          item.YtdEisQty += TxnQty * (ImportExportSign * mul);
          // The +12 offset puts inbound months in their own range, e.g. March inbound goes to
          // index 14 while March outbound goes to index 2.
          item.YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(item.YpoloipaQtys, TxnDate.Month - 1 + 12, TxnQty * (ImportExportSign * mul), 3);
          }
        if (UpdateImportExportVal)
          {
          item.YtdEisAj += TxnExtPrice * (ImportExportSign * mul);
          item.YpoloipaValues = QuarofenStr.IncreaseMonthlySum(item.YpoloipaValues, TxnDate.Month - 1 + 12, TxnExtPrice * (ImportExportSign * mul), 2);
          }

        if (UpdateImportExportVal && forwards) // update only on pos, never make negative
          {
          // Cost is overwritten with the unit price, not averaged, e.g. TxnExtPriceEpibared 120
          // over TxnQty 10 sets Cost to 12; a zero quantity sets 0 instead of dividing.
          item.Cost = (TxnQty == 0 ? 0 : TxnExtPriceEpibared / TxnQty);
          }
        }
      }

    /// <summary>
    /// Follows updateItem's pattern, but covers only the Apografi, Lianiki, Xondriki and
    /// ImportExport categories. It keeps no dates and no promithia, and uses TxnExtPrice for all
    /// values.
    /// </summary>
    protected void updateItemStorage(ItemStorageRec storage, bool forwards)
      {
      int mul = forwards ? 1 : -1;
      if (IsOutboundTxn)
        {
        if (UpdateApografiQty)
          storage.ApExQty += TxnQty * (ApografiSign * mul);
        if (UpdateApografiVal)
          storage.ApExAj += TxnExtPrice * (ApografiSign * mul);

        if (UpdateLianikiQty)
          {
          storage.CLianQty += TxnQty * (LianikiSign * mul);
          // At storage level, Lianiki and Xondriki each add to IstorikoQtys with their own sign,
          // so both contribute to the same slot when both flags are set.
          storage.IstorikoQtys = QuarofenStr.IncreaseMonthlySum(storage.IstorikoQtys, TxnDate.Month - 1, TxnQty * (LianikiSign * mul), 3);
          }
        if (UpdateLianikiVal)
          {
          storage.CLianAj += TxnExtPrice * (LianikiSign * mul);
          storage.IstorikoValues = QuarofenStr.IncreaseMonthlySum(storage.IstorikoValues, TxnDate.Month - 1, TxnExtPrice * (LianikiSign * mul), 3);
          }

        if (UpdateXondrikiQty)
          {
          storage.CXondrQty += TxnQty * (XondrikiSign * mul);
          storage.IstorikoQtys = QuarofenStr.IncreaseMonthlySum(storage.IstorikoQtys, TxnDate.Month - 1, TxnQty * (XondrikiSign * mul), 3);
          }
        if (UpdateXondrikiVal)
          {
          storage.CXondrAj += TxnExtPrice * (XondrikiSign * mul);
          storage.IstorikoValues = QuarofenStr.IncreaseMonthlySum(storage.IstorikoValues, TxnDate.Month - 1, TxnExtPrice * (XondrikiSign * mul), 3);
          }

        if (UpdateImportExportQty)
          {
          storage.YtdExQty += TxnQty * (ImportExportSign * mul);
          storage.YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(storage.YpoloipaQtys, TxnDate.Month - 1, TxnQty * (ImportExportSign * mul), 3);
          }
        if (UpdateImportExportVal)
          {
          storage.YtdExAj += TxnExtPrice * (ImportExportSign * mul);
          storage.YpoloipaValues = QuarofenStr.IncreaseMonthlySum(storage.YpoloipaValues, TxnDate.Month - 1, TxnExtPrice * (ImportExportSign * mul), 2);
          }
        }

      else
        {
        if (UpdateApografiQty)
          storage.ApEisQty += TxnQty * (ApografiSign * mul);
        if (UpdateApografiVal)
          storage.ApEisAj += TxnExtPrice * (ApografiSign * mul);

        if (UpdateLianikiQty)
          storage.VLianQty += TxnQty * (LianikiSign * mul);
        if (UpdateLianikiVal)
          storage.VLianAj += TxnExtPrice * (LianikiSign * mul);

        if (UpdateXondrikiQty)
          storage.VXondrQty += TxnQty * (XondrikiSign * mul);
        if (UpdateXondrikiVal)
          storage.VXondrAj += TxnExtPrice * (XondrikiSign * mul);

        if (UpdateImportExportQty)
          {
          storage.YtdEisQty += TxnQty * (ImportExportSign * mul);
          // Inbound month slots are offset by 12 here as well, matching the item record.
          storage.YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(storage.YpoloipaQtys, TxnDate.Month - 1 + 12, TxnQty * (ImportExportSign * mul), 3);
          }
        if (UpdateImportExportVal)
          {
          storage.YtdEisAj += TxnExtPrice * (ImportExportSign * mul);
          storage.YpoloipaValues = QuarofenStr.IncreaseMonthlySum(storage.YpoloipaValues, TxnDate.Month - 1 + 12, TxnExtPrice * (ImportExportSign * mul), 2);
          }
        }
      }


    /// <summary>
    /// Applies the same counters and slot rules to the lot record as updateItemStorage does to the
    /// storage record; Run calls it only for an existing lot.
    /// </summary>
    protected void updateItemLot(ItemLotRec lot, bool forwards)
      {
      int mul = forwards ? 1 : -1;
      if (IsOutboundTxn)
        {
        if (UpdateApografiQty)
          lot.ApExQty += TxnQty * (ApografiSign * mul);
        if (UpdateApografiVal)
          lot.ApExAj += TxnExtPrice * (ApografiSign * mul);

        if (UpdateLianikiQty)
          {
          lot.CLianQty += TxnQty * (LianikiSign * mul);
          lot.IstorikoQtys = QuarofenStr.IncreaseMonthlySum(lot.IstorikoQtys, TxnDate.Month - 1, TxnQty * (LianikiSign * mul), 3);
          }
        if (UpdateLianikiVal)
          {
          lot.CLianAj += TxnExtPrice * (LianikiSign * mul);
          lot.IstorikoValues = QuarofenStr.IncreaseMonthlySum(lot.IstorikoValues, TxnDate.Month - 1, TxnExtPrice * (LianikiSign * mul), 3);
          }

        if (UpdateXondrikiQty)
          {
          lot.CXondrQty += TxnQty * (XondrikiSign * mul);
          lot.IstorikoQtys = QuarofenStr.IncreaseMonthlySum(lot.IstorikoQtys, TxnDate.Month - 1, TxnQty * (XondrikiSign * mul), 3);
          }
        if (UpdateXondrikiVal)
          {
          lot.CXondrAj += TxnExtPrice * (XondrikiSign * mul);
          lot.IstorikoValues = QuarofenStr.IncreaseMonthlySum(lot.IstorikoValues, TxnDate.Month - 1, TxnExtPrice * (XondrikiSign * mul), 3);
          }

        if (UpdateImportExportQty)
          {
          lot.YtdExQty += TxnQty * (ImportExportSign * mul);
          lot.YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(lot.YpoloipaQtys, TxnDate.Month - 1, TxnQty * (ImportExportSign * mul), 3);
          }
        if (UpdateImportExportVal)
          {
          lot.YtdExAj += TxnExtPrice * (ImportExportSign * mul);
          lot.YpoloipaValues = QuarofenStr.IncreaseMonthlySum(lot.YpoloipaValues, TxnDate.Month - 1, TxnExtPrice * (ImportExportSign * mul), 2);
          }
        }

      else
        {
        if (UpdateApografiQty)
          lot.ApEisQty += TxnQty * (ApografiSign * mul);
        if (UpdateApografiVal)
          lot.ApEisAj += TxnExtPrice * (ApografiSign * mul);

        if (UpdateLianikiQty)
          lot.VLianQty += TxnQty * (LianikiSign * mul);
        if (UpdateLianikiVal)
          lot.VLianAj += TxnExtPrice * (LianikiSign * mul);

        if (UpdateXondrikiQty)
          lot.VXondrQty += TxnQty * (XondrikiSign * mul);
        if (UpdateXondrikiVal)
          lot.VXondrAj += TxnExtPrice * (XondrikiSign * mul);

        if (UpdateImportExportQty)
          {
          lot.YtdEisQty += TxnQty * (ImportExportSign * mul);
          lot.YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(lot.YpoloipaQtys, TxnDate.Month - 1 + 12, TxnQty * (ImportExportSign * mul), 3);
          }
        if (UpdateImportExportVal)
          {
          lot.YtdEisAj += TxnExtPrice * (ImportExportSign * mul);
          lot.YpoloipaValues = QuarofenStr.IncreaseMonthlySum(lot.YpoloipaValues, TxnDate.Month - 1 + 12, TxnExtPrice * (ImportExportSign * mul), 2);
          }
        }
      }


    /// <summary>
    /// Each serial number stands for one unit, so quantity counters move by exactly 1 × sign × mul.
    /// Only the Apografi and ImportExport categories are kept per serial.
    /// </summary>
    protected void updateItemSerialNum(ItemSerialNumRec rec, bool forwards)
      {
      int mul = forwards ? 1 : -1;
      int local_qty = 1;
      // The per-serial value is the transaction's unit price, e.g. TxnExtPrice 90 over TxnQty 3
      // gives 30 per serial; a zero quantity gives 0.
      decimal local_price = this.TxnQty == 0 ? 0.0M : this.TxnExtPrice / this.TxnQty;
      if (IsOutboundTxn)
        {
        if (UpdateApografiQty)
          rec.ApExQty += local_qty * (ApografiSign * mul);
        if (UpdateApografiVal)
          rec.ApExAj += local_price * (ApografiSign * mul);

        if (UpdateImportExportQty)
          rec.YtdExQty += local_qty * (ImportExportSign * mul);
        if (UpdateImportExportVal)
          rec.YtdExAj += local_price * (ImportExportSign * mul);
        }

      else
        {
        if (UpdateApografiQty)
            rec.ApEisQty += local_qty * (ApografiSign * mul);
        if (UpdateApografiVal)
            rec.ApEisAj += local_price * (ApografiSign * mul);

        if (UpdateImportExportQty)
          rec.YtdEisQty += local_qty * (ImportExportSign * mul);
        if (UpdateImportExportVal)
          rec.YtdEisAj += local_price * (ImportExportSign * mul);
        }
      }


    /// <summary>
    /// Throws when a non-empty dimension code cannot be posted for the item. The checks run in
    /// order: the item has no group assigned, the group record is absent, or the group lacks the
    /// code. groupCaption is the group's name used in those messages.
    /// </summary>
    protected void verifyDimensionSupported(string itemCode, string groupCaption, SubTable groupSubTable, string groupPaCode, string entryPaCode)
      {
      if (entryPaCode == null || entryPaCode.Length == 0)
        return; // do nothing


      // validate entry pacode
      if (groupPaCode == null || groupPaCode.Length == 0)
        throw new Exception("Δεν έχει οριστεί " + groupCaption + " για το είδος '" + itemCode + "'");

      // The sub-table's record is cast to the dimension-group base type to reach ContainsPaCode; a
      // record of another type would make the cast throw.
      var group_rec = (Artabl.Records.ItemDimensionGroupBaseRec)groupSubTable.LoadRec(groupPaCode); // attention: type casting to this special record
      if (group_rec == null)
        throw new Exception("Δεν βρέθηκε το " + groupCaption + " '" + groupPaCode + "' για το είδος '" + itemCode + "'");

      if (group_rec.ContainsPaCode(entryPaCode) == false)
        throw new Exception("Το " + groupCaption + " '" + groupPaCode + "' για το είδος '" + itemCode + "' δεν περιέχει τον κωδικό '" + entryPaCode + "'");
      }


    /// <summary>
    /// Applies the same counters and slot rules as updateItemStorage to the dimension-combination
    /// record chosen by the color, size and 3D codes; Run calls it only after all three codes pass
    /// verifyDimensionSupported.
    /// </summary>
    protected void updateItemDimensions(ItemDimensionsRec dimensions, bool forwards)
      {
      int mul = forwards ? 1 : -1;
      if (IsOutboundTxn)
        {
        if (UpdateApografiQty)
          dimensions.ApExQty += TxnQty * (ApografiSign * mul);
        if (UpdateApografiVal)
          dimensions.ApExAj += TxnExtPrice * (ApografiSign * mul);

        if (UpdateLianikiQty)
          {
          dimensions.CLianQty += TxnQty * (LianikiSign * mul);
          dimensions.IstorikoQtys = QuarofenStr.IncreaseMonthlySum(dimensions.IstorikoQtys, TxnDate.Month - 1, TxnQty * (LianikiSign * mul), 3);
          }
        if (UpdateLianikiVal)
          {
          dimensions.CLianAj += TxnExtPrice * (LianikiSign * mul);
          dimensions.IstorikoValues = QuarofenStr.IncreaseMonthlySum(dimensions.IstorikoValues, TxnDate.Month - 1, TxnExtPrice * (LianikiSign * mul), 3);
          }

        if (UpdateXondrikiQty)
          {
          dimensions.CXondrQty += TxnQty * (XondrikiSign * mul);
          dimensions.IstorikoQtys = QuarofenStr.IncreaseMonthlySum(dimensions.IstorikoQtys, TxnDate.Month - 1, TxnQty * (XondrikiSign * mul), 3);
          }
        if (UpdateXondrikiVal)
          {
          dimensions.CXondrAj += TxnExtPrice * (XondrikiSign * mul);
          dimensions.IstorikoValues = QuarofenStr.IncreaseMonthlySum(dimensions.IstorikoValues, TxnDate.Month - 1, TxnExtPrice * (XondrikiSign * mul), 3);
          }

        if (UpdateImportExportQty)
          {
          dimensions.YtdExQty += TxnQty * (ImportExportSign * mul);
          dimensions.YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(dimensions.YpoloipaQtys, TxnDate.Month - 1, TxnQty * (ImportExportSign * mul), 3);
          }
        if (UpdateImportExportVal)
          {
          dimensions.YtdExAj += TxnExtPrice * (ImportExportSign * mul);
          dimensions.YpoloipaValues = QuarofenStr.IncreaseMonthlySum(dimensions.YpoloipaValues, TxnDate.Month - 1, TxnExtPrice * (ImportExportSign * mul), 2);
          }
        }

      else
        {
        if (UpdateApografiQty)
          dimensions.ApEisQty += TxnQty * (ApografiSign * mul);
        if (UpdateApografiVal)
          dimensions.ApEisAj += TxnExtPrice * (ApografiSign * mul);

        if (UpdateLianikiQty)
          dimensions.VLianQty += TxnQty * (LianikiSign * mul);
        if (UpdateLianikiVal)
          dimensions.VLianAj += TxnExtPrice * (LianikiSign * mul);

        if (UpdateXondrikiQty)
          dimensions.VXondrQty += TxnQty * (XondrikiSign * mul);
        if (UpdateXondrikiVal)
          dimensions.VXondrAj += TxnExtPrice * (XondrikiSign * mul);

        if (UpdateImportExportQty)
          {
          dimensions.YtdEisQty += TxnQty * (ImportExportSign * mul);
          dimensions.YpoloipaQtys = QuarofenStr.IncreaseMonthlySum(dimensions.YpoloipaQtys, TxnDate.Month - 1 + 12, TxnQty * (ImportExportSign * mul), 3);
          }
        if (UpdateImportExportVal)
          {
          dimensions.YtdEisAj += TxnExtPrice * (ImportExportSign * mul);
          dimensions.YpoloipaValues = QuarofenStr.IncreaseMonthlySum(dimensions.YpoloipaValues, TxnDate.Month - 1 + 12, TxnExtPrice * (ImportExportSign * mul), 2);
          }
        }
      }
    }
  }
