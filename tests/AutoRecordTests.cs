using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtevik.DTV_X.Model;
using Ixtevik.DTV_X.Types;
using Ixtevik.DTV_X.ViewModel;
using Xunit;

/// <summary>
/// Auto reservation (AutoRecordReserveViewModel and its tasks) in this process. A job that books or deletes
/// stops at MainWindowViewModel.s_syncModel under Mono (a WPF type; see README), so only a job that ends
/// before it runs here; so does the helper STVXAutoRecord, whose start makes a ReservationListViewModel.
/// </summary>
[Collection(DbFolder.Collection)]
public class AutoRecordTests
{
    public AutoRecordTests(DbFolder folder)
    {
        folder.Clear();
    }

    [Fact]
    public void AConditionWhoseSearchIsGoneIsSavedAndItsJobInThisProcessEndsAtOnce()
    {
        using (var session = new ModelSession())
        {
            session.WaitFor(AppEvent.InitializeComplete);
            AutoRecordReserveViewModel autoRecord = new ProgramListViewModel(null).AutoRecordReserveViewModel;
            int id = 0;
            Task<int> register = Task.Run(() => autoRecord.RegistAutoRecordReserveCondition("no such search", out id));
            Assert.True(register.Wait(30000));
            Assert.Equal(PixResult.EDTV_SUCCESS, register.Result);

            AutoRecordReserveCondition saved = new ProgramListViewModel(null).AutoRecordReserveViewModel.GetAutoRecordReserveCondition(id);
            Assert.Equal("no such search", saved.SearchConditionName);
            for (int wait = 0; wait < 100 && autoRecord.AutoRecordReserveTasks.Any(t => t.TaskExecutionMode == TaskExecutionMode.Internal); wait++)
            {
                Thread.Sleep(100);
            }
            Assert.DoesNotContain(autoRecord.AutoRecordReserveTasks, t => t.TaskExecutionMode == TaskExecutionMode.Internal);
        }
    }
}
