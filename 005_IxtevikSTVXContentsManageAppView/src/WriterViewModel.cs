/*
 * Manages the write list. Recordings come in from the content list's selection by command or by
 * drag-and-drop and leave through the remove command, and the write command hands their ContentIds
 * to the IWriter from LayerManager. IsWriting mirrors the writer's own property, and WriteCommand
 * is enabled only while the list is not empty and nothing is being written. Changes to WriteItems
 * go through DispatcherHelper.Run, and a failed start is reported through DialogViewModel.
 */
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.ViewModel;
using Ixtevik.MvvmToolkit;
using Ixtevik.MvvmToolkit.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Ixtevik.STVXContentsManageApp.ViewModel
{
    /// <summary>
    /// 書き込みリスト (録画番組を入れ、書込プログラムでまとめて書き込む)
    /// </summary>
    public class WriterViewModel : ChildViewModel
    {
        private readonly IWriter m_writer;

        public WriterViewModel(ContentsManageViewModel rootViewModel)
            : base(rootViewModel)
        {
            WriteItems = new ObservableCollection<WriteItemViewModel>();
            m_selectedWriteItems = new List<WriteItemViewModel>();

            // The selection is read when the command runs, not when it is created, so the command
            // always uses the content list's current selection.
            m_addContentsCommand = new DelegateCommand(() => AddContents(RootViewModel.ContentListViewModel.SelectedContents.Select(item => item.Content)));
            m_removeContentsCommand = new DelegateCommand(RemoveContentsCommandExecute);
            m_writeCommand = new DelegateCommand(WriteCommandExecute, () => WriteItems.Count > 0 && !IsWriting);
            // Adding or removing items re-evaluates CanExecute; for example, clearing the list
            // after a write disables the button.
            WriteItems.CollectionChanged += (sender, e) => m_writeCommand.RaiseCanExecuteChanged();

            m_writer = LayerManager.GetInstance().IWriter;
            if (m_writer != null)
            {
                // Sets the field, not the property, so no notification fires during construction;
                // with no writer, IsWriting stays false.
                m_isWriting = m_writer.IsWriting;
                m_writer.PropertyChanged += WriterPropertyChanged;
            }
        }

        #region プロパティ

        /// <summary>
        /// 書き込む録画番組
        /// </summary>
        public ObservableCollection<WriteItemViewModel> WriteItems { get; private set; }

        private List<WriteItemViewModel> m_selectedWriteItems;
        public List<WriteItemViewModel> SelectedWriteItems
        {
            get { return m_selectedWriteItems; }
            // Null becomes an empty list, so removal never has to handle a null selection.
            set { SetProperty(ref m_selectedWriteItems, value ?? new List<WriteItemViewModel>()); }
        }

        private bool m_isWriting;
        /// <summary>
        /// 書込プログラムが書き込み中
        /// </summary>
        public bool IsWriting
        {
            get { return m_isWriting; }
            private set
            {
                if (SetProperty(ref m_isWriting, value))
                {
                    // Writer state changes re-evaluate the write button, so it turns off while
                    // writing and turns on again afterwards.
                    m_writeCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private DialogViewModel m_dialogViewModel;
        public DialogViewModel DialogViewModel
        {
            get { return m_dialogViewModel; }
            set { SetProperty(ref m_dialogViewModel, value); }
        }

        private DropAcceptSpecifications m_dropSpecifications;
        /// <summary>
        /// 録画番組リストからのドロップを受ける (ビューが初めて使うときに作る)
        /// </summary>
        public DropAcceptSpecifications DropSpecifications
        {
            get
            {
                if (m_dropSpecifications == null)
                {
                    m_dropSpecifications = new DropAcceptSpecifications();
                    // Created on first use, so the handlers are attached once per instance.
                    m_dropSpecifications.DragOver += DropSpecifications_DragOver;
                    m_dropSpecifications.DragDrop += DropSpecifications_DragDrop;
                }
                return m_dropSpecifications;
            }
        }

        #endregion

        #region コマンド

        private readonly DelegateCommand m_addContentsCommand;
        /// <summary>
        /// 録画番組リストで選んだ番組を入れる
        /// </summary>
        public ICommand AddContentsCommand
        {
            get { return m_addContentsCommand; }
        }

        private readonly DelegateCommand m_removeContentsCommand;
        /// <summary>
        /// 書き込みリストで選んだ番組を外す
        /// </summary>
        public ICommand RemoveContentsCommand
        {
            get { return m_removeContentsCommand; }
        }

        private readonly DelegateCommand m_writeCommand;
        /// <summary>
        /// 書き込みリストの番組を書込プログラムに渡す
        /// </summary>
        public ICommand WriteCommand
        {
            get { return m_writeCommand; }
        }

        #endregion

        /// <summary>
        /// 録画番組を入れる (入っているものは入れない)
        /// </summary>
        public void AddContents(IEnumerable<ContentMetadata> contents)
        {
            DispatcherHelper.Run(() =>
            {
                // The sequence, which may be a deferred LINQ query, is evaluated here, inside the
                // dispatched action.
                foreach (ContentMetadata content in contents)
                {
                    // Items added earlier in the same loop count as present: IDs 7, 7 and 9, with
                    // 9 already listed, add one item for 7.
                    if (!WriteItems.Any(item => item.Content.ContentId == content.ContentId))
                    {
                        WriteItems.Add(new WriteItemViewModel(content));
                    }
                }
            });
        }

        private void RemoveContentsCommandExecute()
        {
            // The selection is captured before it is reset below, so the removal still sees the
            // selected items.
            List<WriteItemViewModel> targets = SelectedWriteItems;
            DispatcherHelper.Run(() =>
            {
                foreach (WriteItemViewModel item in targets)
                {
                    WriteItems.Remove(item);
                }
            });
            SelectedWriteItems = null;
        }

        /// <summary>
        /// 書込プログラムを起動して番組を渡す。渡せたらリストを空にし、渡せなければそう伝える
        /// </summary>
        private void WriteCommandExecute()
        {
            // IDs go to the writer in list order; with no writer, the not-supported code is used
            // instead of a call.
            uint[] contentIds = WriteItems.Select(item => item.Content.ContentId).ToArray();
            int result = (m_writer == null) ? AppConst.kProcNotSupported : m_writer.StartWriter(contentIds);
            if (PixResult.IsSuccess(result))
            {
                // The list is cleared only on success, so the items stay for another try after a
                // failure.
                DispatcherHelper.Run(() => WriteItems.Clear());
            }
            else
            {
                // OK only, with no actions: the dialog just shows the failing result code.
                DialogViewModel = new DialogViewModel("書き込みを開始できませんでした。(" + result + ")", null, true, null, false);
            }
        }

        private void WriterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IWriter.IsWriting))
            {
                // Goes through the setter so that the write button's CanExecute is refreshed.
                IsWriting = m_writer.IsWriting;
            }
        }

        protected override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);
            if (m_writer != null)
            {
                // Detaching stops the writer from calling back into a disposed ViewModel.
                m_writer.PropertyChanged -= WriterPropertyChanged;
            }
        }

        private void DropSpecifications_DragOver(object sender, DragEventArgs args)
        {
            // Only the data format is checked here; what the items are is checked on drop.
            args.Effects = args.Data.GetDataPresent(typeof(List<object>)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        /// <summary>
        /// 録画番組リストの番組がドロップされたら、そこで選んだ番組を入れる
        /// </summary>
        private void DropSpecifications_DragDrop(object sender, DragEventArgs args)
        {
            var draggedItems = args.Data.GetData(typeof(List<object>)) as List<object>;
            // Only the first item is tested, and rows dragged from the write list itself fail this
            // test and do nothing.
            if (draggedItems != null && draggedItems.Count > 0 && draggedItems[0] is ContentsListItemViewModel)
            {
                // Adds the content list's current selection, which the drag was built from, not
                // the dragged objects themselves.
                AddContentsCommand.Execute(null);
            }
        }
    }

    /// <summary>
    /// 書き込みリストの 1 行
    /// </summary>
    public class WriteItemViewModel : ViewModel
    {
        /// <summary>
        /// Read-only pass-through of the recording's title, start time and duration for the write
        /// list's columns.
        /// </summary>
        public WriteItemViewModel(ContentMetadata content)
        {
            Content = content;
        }

        public ContentMetadata Content { get; private set; }

        public string Title
        {
            get { return Content.RecordTitle; }
        }

        public DateTime StartTime
        {
            get { return Content.RecordStartTime; }
        }

        public TimeSpan Duration
        {
            get { return Content.RecordDuration; }
        }
    }
}
