// The host's part, as short as it can be: registers the host's services from stubs/ in IoC, shows the MTBA panel
// and publishes, as the host does while the machine runs, one process run with one alarm.
// Needs the MongoDB stand-in (stubs/MongoServer) on localhost:27017.
using System;
using System.Threading;
using System.Windows;
using MwFramework.ManagerService;
using Stylet;
using Zallavo.SemiFramework.MTBA.View;
using Zallavo.SemiFramework.MTBA.ViewModel;
using ZallavoFramework.AlarmService;
using ZallavoFramework.Core.Events;
using ZallavoFramework.Core.Interfaces;

namespace MTBA.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var eventAggregator = new EventAggregator();
            IoC.Register<IEventAggregator>(eventAggregator);
            var recipeService = new RecipeService { CurRecipePath = @"D:\Recipe\RecipeA" };
            recipeService.RecipeList.Add(new RecipeItem { PPID = "RecipeA" });
            recipeService.RecipeList.Add(new RecipeItem { PPID = "RecipeB" });
            IoC.Register<IParameterManager>(new ParameterManager(recipeService));
            var alarmManager = new AlarmManager();
            alarmManager.AlarmTable[1001] = "门未关";
            alarmManager.AlarmTable[1002] = "真空异常";
            IoC.Register<IAlarmManager>(alarmManager);

            var window = new Window { Title = "MTBA", Content = new MTBAView { DataContext = new MTBAViewModel() } };
            new Thread(() =>
            {
                foreach (var message in new object[]
                {
                    new ProcessStatusEvent { IsStart = true },
                    new AlarmEvent { IsSolved = true },
                    new AlarmEvent { IsSolved = false, AlarmID = 1001 },
                    new ProcessStatusEvent { IsStart = false },
                })
                {
                    Thread.Sleep(3000);
                    eventAggregator.Publish(message);
                }
            }) { IsBackground = true }.Start();
            new Application().Run(window);
        }
    }
}
