/*
 * Reads a set of register maps from a memory map, walking through the pages of paged register
 * groups, and then puts back the pages that were active before. DoInvoke picks the maps and page
 * groups by name and records each group's active page. It then loops over page indices, selecting
 * pages through a shared SelectPageTransaction and passing each page's registers to
 * DoReadRegisters. DoReadRegisters reads either in bulk through a map controller or one register
 * at a time through a shared RawReadRegisterTransaction. Both sub-transactions are created lazily
 * from the current MemoryMap and are discarded at the end of each invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

using Obj  = DortaTor.Csa.Exceptions.ObjectAccessExceptionArgs;
using Ctl  = DortaTor.Csa.Evaluation.MemoryMap.RegisterOperationExceptionArgs;
using Page = DortaTor.Csa.Evaluation.MemoryMap.Paged.PagedRegisterOperationExceptionArgs;

namespace DortaTor.Csa.Evaluation.Control
{
   /// <summary>
   /// RawReadRegisterMapTransaction
   /// </summary>
   public class RawReadRegisterMapTransaction : Transaction, IContextAware
   {
      /// <summary>
      /// Weak references keep this transaction from holding the node or memory map alive; once
      /// either target is collected, its getter returns null.
      /// </summary>
      private WeakReference            context        = new WeakReference(null);
      private WeakReference            memoryMap      = new WeakReference(null);
      /// <summary>
      /// Built lazily by the properties below and shared across all page passes of one invoke.
      /// </summary>
      private RawReadRegisterTransaction readTransaction = null;
      private SelectPageTransaction  pageSelect     = null;
      /// <summary>
      /// "All", blank or null in MapName or PageGroupName means no filtering, and a negative
      /// PageIndex means every page is read.
      /// </summary>
      private string mapName       = "All";
      private string pageGroupName = "All";
      private int pageIndex        = -1;

      /// <summary>
      /// Gets or Sets the node to read the registers from.
      /// </summary>
      public IObjectNode Context
      {
         get
         {
            // With no node stored, or the node collected, the parent of the memory map is used
            // instead.
            var retObj = context.Target as IObjectNode;
            if(retObj == null && MemoryMap != null)
            {
               return MemoryMap.GetNodeParent();
            }
            return retObj;
         }
         set
         {
            context.Target = value;
            if(value != null)
            {
               var mm = value as IMemoryMap;
               // A node that is itself a memory map is used directly; otherwise its first child
               // memory map is used, or null if it has none.
               MemoryMap = mm ?? value.Children.OfType<IMemoryMap>().FirstOrDefault();
            }
            else
            {
               MemoryMap = null;
            }
         }
      }

      /// <summary>
      /// 
      /// </summary>
      public IMemoryMap MemoryMap
      {
         get { return memoryMap.Target as IMemoryMap; }
         set { memoryMap.Target = value; }
      }

      /// <summary>
      /// Gets or Sets the name of the map.
      /// </summary>
      [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
      public string MapName
      {
         get { return mapName; }
         set { mapName = value; }
      }

      /// <summary>
      /// Gets or Sets the name of the page group to read from.
      /// (if any)
      /// </summary>
      [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
      public string PageGroupName
      {
         get { return pageGroupName; }
         set { pageGroupName = value; }
      }

      /// <summary>
      /// Gets or Sets the index of the page to read.
      /// </summary>
      [TransactionProperties(IsScriptable = true, ScriptOrder = 2, ScriptBase16 = false)]
      public int PageIndex
      {
         get { return pageIndex; }
         set { pageIndex = value; }
      }

      /// <summary>
      /// Gets a value indicating whether [device only].
      /// </summary>
      protected virtual bool DeviceOnly
      {
         // True passes device-only reads to the controller and uses raw single-register reads when
         // expanding; subclasses override this to read through to software values too.
         get { return true; }
      }

      /// <summary>
      /// 
      /// </summary>
      private RawReadRegisterTransaction ReadSubTransaction
      {
         get
         {
            if(readTransaction == null)
            {
               // The subtype is picked from DeviceOnly; both are stored as the raw type so
               // DoReadRegisters can drive them the same way.
               readTransaction = DeviceOnly ? TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>()
                                            : TransactionManager.TransactionBroker.Create<ReadRegisterTransaction>();
               // Takes MemoryMap at creation time, so clearing the field after an invoke makes the
               // next invoke pick up a changed map.
               readTransaction.MemoryMap = MemoryMap;
            }
            return readTransaction;
         }
         set { readTransaction = value; }
      }

      private SelectPageTransaction SelectPageSubTransaction
      {
         get
         {
            if(pageSelect == null)
            {
               pageSelect = TransactionManager.TransactionBroker.Create<SelectPageTransaction>();
               pageSelect.MemoryMap = MemoryMap;
            }
            return pageSelect;
         }
         set { pageSelect = value; }
      }

      /// <summary>
      /// Does the invoke.
      /// </summary>
      protected override void DoInvoke()
      {
         // Blank or "All" (any case) means every page group, and also allows a single bulk read of
         // all registers on the first pass.
         var readAllPages = string.IsNullOrWhiteSpace(PageGroupName) || PageGroupName.Equals("All", StringComparison.OrdinalIgnoreCase);
         // The query is deferred, so it is evaluated again each time maps is enumerated below.
         var maps         = from map in MemoryMap.RegisterMaps
                            where string.IsNullOrWhiteSpace(MapName)                  ||
                                  MapName.Equals("All", StringComparison.OrdinalIgnoreCase)  ||
                                  map.Name == MapName
                            select map;
         // With a generic controller, the first selected map's controller reads the registers of
         // all selected maps together; otherwise each map uses its own controller.
         var mapCtrl      = MemoryMap.HasGenericController ? (from map in maps 
                                                              select map.MapController).FirstOrDefault()
                                                           : null;
         var registers    = Enumerable.Empty<IRegister>();

         if(maps.Any() == false)
         {
            throw new InvalidOperationException("No Register Map found to read!");
         }
         
         // Groups are sorted by name so origPages lines up by index with this list when pages are
         // restored at the end.
         var pageGroups  = readAllPages ? MemoryMap.PageGroups.OrderBy(pg => pg.Name).ToList()
                                        : MemoryMap.PageGroups.Where(pg => pg.Name == PageGroupName).OrderBy(pg => pg.Name).ToList();
         var origPages   = new int[pageGroups.Count];
         var maxPgCount  = 0;
         var i     = 0;
         foreach(var pg in pageGroups)
         {
            origPages[i++] = pg.ActivePageIndex;
            // maxPgCount is the largest page count, which sets how many passes a full walk makes;
            // with no page groups it stays 0 and the loop runs once.
            if(pg.PageCount > maxPgCount) maxPgCount = pg.PageCount;
         }
         // With a specific PageIndex, only that page is visited; for example, PageIndex 2 gives
         // one pass with i = 2, and no force-selection is done.
         i = (PageIndex >= 0) ? PageIndex : 0;
         do
         {
            // Paging is force-initialized only on the pass for page 0, using PageGroupName as
            // given.
            if(pageGroups.Any() && i == 0)
            {
               //Initialize paging
               SelectPageSubTransaction.PageGroupName = PageGroupName;
               SelectPageSubTransaction.PageIndex     = i;
               SelectPageSubTransaction.ForceSelect   = true;
               TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
               SelectPageSubTransaction.TryThrow();
            }

            if(mapCtrl != null)
            {
               // Page 0 of an all-groups read takes every register of the selected maps in one go;
               // other passes read only paged registers.
               if(i == 0 && readAllPages)
               {
                  registers = maps.SelectMany(map => map.Registers);
                  DoReadRegisters(registers, mapCtrl);
               }
               else
               {
                  //Get only the registers that are on this page.
                  var activePageGroups = (from pg in pageGroups
                                          where i < pg.PageCount
                                          select pg).ToArray();
                  // Only groups that have page i are switched; for example, groups of 3 and 1
                  // pages give passes 1 and 2 that touch only the 3-page group.
                  foreach(var pg in activePageGroups)
                  {
                     SelectPageSubTransaction.PageGroupName = pg.Name;
                     SelectPageSubTransaction.PageIndex     = i;
                     SelectPageSubTransaction.ForceSelect   = false;
                     TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
                     SelectPageSubTransaction.TryThrow();
                  }

                  // Registers without a page group, or whose group lacks page i, are left out of
                  // this pass.
                  registers = from reg in maps.SelectMany(map => map.Registers).OfType<IPagedRegister>()
                              where reg.PageGroup != null && activePageGroups.Contains(reg.PageGroup)
                              select reg;
                  DoReadRegisters(registers, mapCtrl);
               }
            }
            else
            {
               // Each map is read with its own controller; page selection is repeated for every
               // map on the same page.
               foreach(var map in maps)
               {
                  if(i == 0 && readAllPages)
                  {
                     DoReadRegisters(map.Registers, map.MapController);
                  }
                  else
                  {
                     //Get only the registers that are on this page. If a page group is not
                     //relevent (i.e. doesn't have this page) ignore it.
                     var activePageGroups = (from pg in pageGroups
                                             where i < pg.PageCount
                                             select pg).ToArray();
                     foreach(var pg in activePageGroups)
                     {
                        SelectPageSubTransaction.PageGroupName = pg.Name;
                        SelectPageSubTransaction.PageIndex     = i;
                        SelectPageSubTransaction.ForceSelect   = false;
                        TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
                        SelectPageSubTransaction.TryThrow();
                     }
                     
                     registers = from reg in map.Registers.OfType<IPagedRegister>()
                                 where reg.PageGroup != null && activePageGroups.Contains(reg.PageGroup)
                                     select reg;
                     DoReadRegisters(registers, map.MapController);
                  }
               }
            }
            // The loop continues only for a full walk (PageIndex negative) until every page of the
            // largest group has been visited.
            i++;
         }
         while(i < maxPgCount && PageIndex < 0); //Note: If we are asked for a specific page index
                                                 //      then no looping is needed.

         //Restore the pages that were active before reading the Map.
         i = 0;
         // Each group is returned to the page recorded before reading, without forcing selection.
         foreach(var pg in pageGroups)
         {
            SelectPageSubTransaction.PageGroupName = pg.Name;
            SelectPageSubTransaction.PageIndex     = origPages[i++];
            SelectPageSubTransaction.ForceSelect   = false;
            TransactionManager.ExecuteTransaction(SelectPageSubTransaction);
            SelectPageSubTransaction.TryThrow();
         }

         // Dropping the sub-transactions makes the next invoke recreate them against the
         // then-current MemoryMap.
         ReadSubTransaction   = null;
         SelectPageSubTransaction = null;
      }

      /// <summary>
      /// Initializes the cloned transaction to this transactions parameters.
      /// </summary>
      /// <param name="clone">The clone Transaction to initialize.</param>
      protected override void InitializeClone(Transaction clone)
      {
         base.InitializeClone(clone);

         var cTrans = clone as RawReadRegisterMapTransaction;
         // The clone gets new weak references to the same targets, so the two transactions do not
         // share reference objects.
         cTrans.context           = new WeakReference(context.Target);
         cTrans.memoryMap         = new WeakReference(memoryMap.Target);
         // Cleared so the clone builds its own sub-transactions instead of sharing them.
         cTrans.ReadSubTransaction    = null;
         cTrans.SelectPageSubTransaction  = null;
      }

      /// <summary>
      /// 
      /// </summary>
      /// <param name="registers"></param>
      /// <param name="regCtrl"></param>
      private void DoReadRegisters(IEnumerable<IRegister> registers, IRegisterMapController regCtrl)
      {
         // Registers are read in ascending address order on both paths.
         registers = registers.OrderBy(reg => reg.Address);
         //Normal read from map controller
         if(!Expand)
         {
            // When Expand is false, the whole batch goes to the controller in one call with the
            // DeviceOnly flag.
            regCtrl.ReadRegisters(registers, DeviceOnly);
            return;
         }

         //Expanded reads are done one register at a time.
         foreach(var reg in registers)
         {
            // Each register is read through the sub-transaction, and TryThrow raises any failure
            // before the next register is read.
            ReadSubTransaction.RegisterToRead = reg;
            TransactionManager.ExecuteTransaction(ReadSubTransaction);
            ReadSubTransaction.TryThrow();
         }
      }

   }// RawReadRegisterMapTransaction
}
