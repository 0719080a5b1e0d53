/*
 * Runs a console walk-through of a market-data API and then a trading API, with all state kept in
 * static fields. Main starts the HsNsqApi object first. RunAllLdpTests then builds HsLdpApi,
 * registers an HsLdpSpiImpl and steps through connect, authenticate, login, order insert, order
 * cancel, holding query and fund query, each step gated on the one before it. The callback class
 * writes the volatile _connected, _authenticated and _loggedIn flags and _sessionId, which the
 * test methods poll through WaitForCondition, while _orderRef carries the insert's reference into
 * the cancel. Later steps only send a request and sleep while the callbacks print results, and
 * CleanupResources disposes the APIs at the end.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Alnonex.Api.Example
{
    /// <summary>
    /// 恒生API C#完整示例程序
    /// 按照文档规范实现交易流程：接入认证→客户登录→委托录入→委托撤回→资金持仓查询
    /// </summary>
    public class HsApiExample
    {
        // 常量定义
        private const string LDP_TEST_VERSION = "V1.0.0_CSharp";

        // 连接配置（请根据实际情况修改）
        private const string SERVER_ADDRESS = "fens://203.0.113.10:33337";
        /// <summary>
        /// The account id goes to Initialize and into both the authenticate and login requests.
        /// APP_ID and AUTH_CODE feed only the authenticate request, and PASSWORD feeds only the
        /// login.
        /// </summary>
        private const string ACCOUNT_ID = "12345678";
        private const string APP_ID = "<APP_ID>";
        private const string AUTH_CODE = "<AUTH_CODE>";
        private const string PASSWORD = "<PASSWORD>";

        // 全局API实例
        private static HsLdpApi? _ldpApi;
        /// <summary>
        /// The LDP pair is created in InitializeLdpApi and the NSQ pair in TestNsqMarketDataApi;
        /// both stay null until then, which is why cleanup uses null-conditional calls.
        /// </summary>
        private static HsLdpSpiImpl? _ldpSpi;
        private static HsNsqApi? _nsqApi;
        private static HsNsqSpiImpl? _nsqSpi;

        // 连接状态管理
        internal static volatile bool _connected = false;
        /// <summary>
        /// These flags, like _connected above, are written by HsLdpSpiImpl callbacks rather than by
        /// this class, and are read by polling loops on the test thread. volatile makes each poll
        /// read the current value. A disconnect callback clears all three.
        /// </summary>
        internal static volatile bool _authenticated = false;
        internal static volatile bool _loggedIn = false;
        /// <summary>
        /// Set by TestOrderInsert before the request is sent and read by TestOrderAction, so the
        /// cancel names the order this run just submitted.
        /// </summary>
        internal static string _orderRef = string.Empty;
        /// <summary>
        /// Written by OnRspUserLogin just before it sets the volatile _loggedIn, so a poll that
        /// sees _loggedIn true also sees this id. It stays 0 if no login succeeds.
        /// </summary>
        internal static int _sessionId = 0;

        // 添加锁对象
        private static readonly object _lockObject = new object();
        private static readonly ManualResetEventSlim _connectionEvent = new ManualResetEventSlim(false);
        private static readonly ManualResetEventSlim _authEvent = new ManualResetEventSlim(false);
        private static readonly ManualResetEventSlim _loginEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// 生成基于时间戳的委托引用
        /// </summary>
        private static string GenerateTimestampOrderRef()
        {
            long ts = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Folds the timestamp into the range 1..999,999,999. For ts = 2,000,000,000,005 the
            // remainder is 2,005, so the reference is "2006". The +1 keeps the value from being 0,
            // and values repeat every 999,999,999 ms.
            long orderRef = (ts % 999999999) + 1;
            return orderRef.ToString();
        }

        /// <summary>
        /// 生成唯一的委托引用
        /// </summary>
        private static string GenerateOrderRef()
        {
            // Six bytes from the system cryptographic generator become exactly 12 characters drawn
            // from 0-9 and a-f.
            using var rng = RandomNumberGenerator.Create();
            var bytes = new byte[6];
            rng.GetBytes(bytes);
            return Convert.ToHexString(bytes).ToLower();
        }

        /// <summary>
        /// 获取状态文本（根据文档定义）
        /// </summary>
        internal static string GetOrderStatusText(HsLdpApiStructures.OrderStatus orderStatus)
        {
            // The enum's value is read as a character code, and the byte cast keeps only its low 8
            // bits. For example, a status whose value is 0x38 becomes '8' and maps to "已成".
            char statusChar = (char)(byte)orderStatus;

            switch (statusChar)
            {
                case '0': return "未报";
                case '1': return "待报";
                case '2': return "已报";
                case '3': return "已报待撤";
                case '4': return "部成待撤";
                case '5': return "部撤";
                case '6': return "已撤";
                case '7': return "部成";
                case '8': return "已成";
                case '9': return "废单";
                case 'D': return "撤废";
                case 'U': return "已确认待撤";
                case 'V': return "已确认";
                case 'W': return "待确认";
                // An unmapped code is not treated as an error: the raw character is embedded in
                // the text, so an unknown status still prints.
                default: return $"未知状态({statusChar})";
            }
        }

        /// <summary>
        /// 等待条件满足
        /// </summary>
        private static bool WaitForCondition(Func<bool> condition, int timeoutSeconds)
        {
            var startTime = DateTime.UtcNow;
            var checkCount = 0;
            // Each round checks the condition first, then the elapsed time, and sleeps 100 ms
            // between rounds; a 10-second timeout allows roughly 100 rounds. A timeout of 0 or
            // less skips the loop entirely, and the result is just the current condition.
            while (!condition() && (DateTime.UtcNow - startTime).TotalSeconds < timeoutSeconds)
            {
                checkCount++;
                // 50 rounds of 100 ms sleep give the roughly 5-second spacing. Time spent in
                // condition() and in logging stretches it a little.
                if (checkCount % 50 == 0) // 每5秒(大约)输出一次调试信息
                {
                    Console.WriteLine($"[DEBUG] 等待条件满足... 已等待{(DateTime.UtcNow - startTime).TotalSeconds:F1}秒，连接状态: {_connected}");
                }
                Thread.Sleep(100);
            }

            // The condition is checked again after the loop, so a flag set during the final sleep
            // still counts as success even though the deadline has passed.
            bool result = condition();
            Console.WriteLine($"[DEBUG] 等待结束，条件满足: {result}，总等待时间: {(DateTime.UtcNow - startTime).TotalSeconds:F1}秒");
            return result;
        }

        /// <summary>
        /// 主函数
        /// </summary>
        public static async Task Main(string[] args)
        {
            // Registers the legacy code-page encodings, which .NET Core does not supply by
            // default, so Encoding.GetEncoding can return them for any code in the process.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Console.WriteLine("🚀 恒生LDP&NSQ API示例程序启动");
            Console.WriteLine("📦 版本: " + LDP_TEST_VERSION);
            Console.WriteLine("================================================");
            Console.WriteLine("该程序测试以下功能：");
            Console.WriteLine("1. 接入认证");
            Console.WriteLine("2. 客户登录");
            Console.WriteLine("3. 委托录入");
            Console.WriteLine("4. 委托撤回");
            Console.WriteLine("5. 资金账户查询");
            Console.WriteLine("6. 持仓查询");
            Console.WriteLine("================================================\n");

            try
            {
                // 测试NSQ行情API
                TestNsqMarketDataApi();
                Console.WriteLine("\n✅ 所有API测试完成！");

                // The trading tests run even when the market-data test failed, because
                // TestNsqMarketDataApi catches its own exceptions.
                await RunAllLdpTests();
                Console.WriteLine("\n✅ LDP交易API测试完成！");
            }
            catch (Exception ex)
            {
                // An exception that reaches this point aborts the remaining trading steps. After
                // it is printed, the finally block still disposes the APIs.
                Console.WriteLine("❌ 程序执行出错: " + ex.Message);
                Console.WriteLine("错误详情: " + ex.StackTrace);
            }
            finally
            {
                // 清理资源
                CleanupResources();
            }

            Console.WriteLine("\n按任意键退出...");
            // Blocks until a key is pressed so the output stays on screen. It throws if console
            // input is redirected.
            Console.ReadKey();
        }

        /// <summary>
        /// 运行所有LDP交易API测试
        /// </summary>
        private static async Task RunAllLdpTests()
        {
            Console.WriteLine("==================================");
            Console.WriteLine("LDP API 测试程序 " + LDP_TEST_VERSION);
            Console.WriteLine("==================================");

            // Once any step fails, success stays false and every later step is skipped, since each
            // one requires it. The summary then reports a failure.
            var success = true;

            // 初始化API
            if (!await InitializeLdpApi())
            {
                // An initialization failure returns early, so no summary prints and the final
                // 10-second wait is skipped.
                Console.WriteLine("[FATAL] 初始化失败，测试终止");
                return;
            }

            // 测试连接
            if (!await TestConnection())
            {
                // A connect timeout stops authentication from running. TestAuthenticate would
                // refuse anyway, because _connected is still false.
                success = false;
            }

            // 测试认证
            if (success && !await TestAuthenticate())
            {
                success = false;
            }

            // 测试登录
            if (success && !await TestLogin())
            {
                success = false;
            }

            // 登录成功后才进行后续操作
            if (success)
            {
                // 测试委托录入
                success = await TestOrderInsert();
            }

            // Insert, cancel and the two queries each return true once their request was sent and
            // their fixed delay ended. A false here therefore comes only from a non-zero return
            // code or from _loggedIn being false.
            if (success)
            {
                // 测试委托撤回
                success = await TestOrderAction();
            }

            if (success)
            {
                // 测试持仓查询
                success = await TestQueryHold();
            }

            if (success)
            {
                // 测试资金查询
                success = await TestQueryFund();
            }

            Console.WriteLine("\n==================================");
            if (success)
            {
                Console.WriteLine("测试完成：主要流程测试通过");
            }
            else
            {
                Console.WriteLine("测试完成：存在失败的测试项");
            }
            Console.WriteLine("==================================");

            // 等待回报
            Console.WriteLine("[INFO] 等待10秒以接收回报...");
            // Keeps the process alive so order and trade reports from the earlier requests can
            // still reach the callbacks before Main disposes the APIs.
            await Task.Delay(10000);
        }

        /// <summary>
        /// 初始化LDP API
        /// </summary>
        private static Task<bool> InitializeLdpApi()
        {
            try
            {
                // The callback object is registered before Initialize, so OnFrontConnected, which
                // TestConnection waits for, has a receiver once the link comes up. Any exception
                // while creating or initializing the API becomes a false result.
                Console.WriteLine("\n=== 初始化LDP API ===");

                // 创建日志目录
                string logPath = "./log/";
                // The path is relative, so the folder is created under the current working
                // directory.
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                    Console.WriteLine("[INFO] 创建日志目录: " + logPath);
                }

                // 创建API实例
                _ldpApi = new HsLdpApi(logPath);

                // 创建回调实例
                _ldpSpi = new HsLdpSpiImpl(_ldpApi);

                // 注册回调
                _ldpApi.SetSpi(_ldpSpi);

                // 初始化API
                _ldpApi.Initialize(SERVER_ADDRESS, ACCOUNT_ID, HsLdpApiStructures.SubTertType.QUICK, 0u);
                Console.WriteLine("[INFO] LDP API 初始化完成");

                // Everything above runs synchronously, so the returned Task is already complete.
                // The connection itself is confirmed later, when TestConnection sees _connected.
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[ERROR] LDP API 初始化失败: " + ex.Message);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// 测试连接
        /// </summary>
        private static Task<bool> TestConnection()
        {
            Console.WriteLine("\n=== 测试连接 ===");

            // 等待连接建立
            if (!WaitForCondition(() => _connected, 30))
            {
                // After 30 seconds without OnFrontConnected, this step fails and authentication
                // never runs.
                Console.WriteLine("[ERROR] 连接超时");
                return Task.FromResult(false);
            }

            Console.WriteLine("[SUCCESS] 连接测试通过");
            return Task.FromResult(true);
        }

        /// <summary>
        /// 测试认证
        /// </summary>
        private static Task<bool> TestAuthenticate()
        {
            Console.WriteLine("\n=== 测试接入认证 ===");

            // Checked again here because a disconnect callback can clear _connected after
            // TestConnection passed.
            if (!_connected)
            {
                Console.WriteLine("[ERROR] 未连接到服务器");
                return Task.FromResult(false);
            }

            var authField = new HsLdpApiStructures.CHSSecuReqAuthenticateField
            {
                AccountID = ACCOUNT_ID,
                AppID = APP_ID,
                AuthCode = AUTH_CODE
            };

            Console.WriteLine($"[INFO] 发送认证请求:");
            Console.WriteLine($"       账户ID: {authField.AccountID}");
            Console.WriteLine($"       应用ID: {authField.AppID}");
            // Shows one asterisk per character of the code; a null code prints nothing.
            Console.WriteLine($"       认证码: {new string('*', authField.AuthCode?.Length ?? 0)}");

            int ret = _ldpApi!.RequestAuthenticate(ref authField);
            // A non-zero return means the request was not sent. Acceptance arrives separately
            // through OnRspAuthenticate.
            if (ret != 0)
            {
                Console.WriteLine($"[ERROR] 发送认证请求失败，错误码: {ret}");
                return Task.FromResult(false);
            }

            // 等待认证结果
            if (!WaitForCondition(() => _authenticated, 10))
            {
                // This branch is also reached when the server answers with an error.
                // OnRspAuthenticate then leaves _authenticated false, so the loop runs the full 10
                // seconds.
                Console.WriteLine("[ERROR] 认证超时");
                return Task.FromResult(false);
            }

            Console.WriteLine("[SUCCESS] 接入认证测试通过");
            return Task.FromResult(true);
        }

        /// <summary>
        /// 测试登录
        /// </summary>
        private static Task<bool> TestLogin()
        {
            Console.WriteLine("\n=== 测试用户登录 ===");

            if (!_authenticated)
            {
                Console.WriteLine("[ERROR] 未完成接入认证");
                return Task.FromResult(false);
            }

            var loginField = new HsLdpApiStructures.CHSSecuReqUserLoginField
            {
                AccountID = ACCOUNT_ID,
                Password = PASSWORD,
                UserApplicationType = 90, // PC客户端使用90
                UserStationInfo = "OH;IIP=NA;IPORT=NA;LIP=10.0.0.1;MAC=000000000000;HD=0000000000000000;PCN=demo-host;CPU=0000000000000000;PI=sda^ext4^960G;VOL=00000000-0000-0000-0000-000000000000@demo;V1.0.0"
            };

            Console.WriteLine($"[INFO] 发送登录请求:");
            Console.WriteLine($"       账户ID: {loginField.AccountID}");
            Console.WriteLine($"       密码: {new string('*', loginField.Password.Length)} (长度: {loginField.Password.Length})");
            // The value 90 prints as 'Z', the character with that code.
            Console.WriteLine($"       应用类型: {(char)loginField.UserApplicationType} (PC客户端)");
            Console.WriteLine($"       站点信息: {loginField.UserStationInfo}");

            // Uses the same send-then-poll pattern as authentication. OnRspUserLogin stores the
            // session id before it sets _loggedIn.
            int ret = _ldpApi!.RequestUserLogin(ref loginField);
            if (ret != 0)
            {
                Console.WriteLine($"[ERROR] 发送登录请求失败，错误码: {ret}");
                return Task.FromResult(false);
            }

            if (!WaitForCondition(() => _loggedIn, 10))
            {
                // An error reply also ends here after 10 seconds, since only a successful login
                // sets the flag.
                Console.WriteLine("[ERROR] 登录超时");
                return Task.FromResult(false);
            }

            Console.WriteLine("[SUCCESS] 用户登录测试通过");
            return Task.FromResult(true);
        }

        /// <summary>
        /// 测试委托录入
        /// </summary>
        private static async Task<bool> TestOrderInsert()
        {
            Console.WriteLine("\n=== 测试委托录入 ===");

            if (!_loggedIn)
            {
                Console.WriteLine("[ERROR] 未登录");
                return false;
            }

            // The reference comes from the millisecond clock, so runs started at different
            // milliseconds get different values within one wrap period.
            var orderField = new HsLdpApiStructures.CHSSecuReqOrderInsertField
            {
                OrderRef = GenerateTimestampOrderRef(),
                ExchangeID = HsLdpApiStructures.ExchangeId.SZSE,
                StockCode = "000002", // 万科A，不会被ST拒绝
                Direction = HsLdpApiStructures.OrderDirection.Buy,
                OrderCommand = HsLdpApiStructures.OrderCommand.Limit,
                OrderPrice = 6.47,       // 设置合理价格
                OrderVolume = 2000,      // 2000股
                UserApplicationType = 90 // PC客户端使用90
            };

            // Saved before sending, so TestOrderAction can still name this order even if no insert
            // callback ever arrives.
            _orderRef = orderField.OrderRef;

            Console.WriteLine($"[INFO] 发送委托：买入 {orderField.StockCode}");
            Console.WriteLine($"       价格={orderField.OrderPrice:F2}");
            Console.WriteLine($"       数量={orderField.OrderVolume}");
            Console.WriteLine($"       交易所={orderField.ExchangeID}");
            Console.WriteLine($"       委托引用={orderField.OrderRef}");

            int ret = _ldpApi!.RequestOrderInsert(ref orderField);
            if (ret != 0)
            {
                Console.WriteLine($"[ERROR] 发送委托录入请求失败，错误码: {ret}");
                return false;
            }

            // 等待委托响应
            await Task.Delay(2000); // 等待2秒以接收回调

            // The insert outcome is only printed by the callbacks. This step counts as passed once
            // the request was sent.
            Console.WriteLine("[SUCCESS] 委托录入测试完成");
            return true;
        }

        /// <summary>
        /// 测试委托撤回
        /// </summary>
        private static async Task<bool> TestOrderAction()
        {
            Console.WriteLine("\n=== 测试委托撤单 ===");

            if (!_loggedIn)
            {
                Console.WriteLine("[ERROR] 未登录");
                return false;
            }

            // The cancel identifies the order by the reference from TestOrderInsert and the
            // session id stored at login. It cannot run with a session id of 0, because _loggedIn
            // gates it.
            var actionField = new HsLdpApiStructures.CHSSecuReqOrderActionField
            {
                OrderRef = _orderRef,
                StockCode = "000002", // 必填：证券代码
                UserApplicationType = 90,
                SessionID = _sessionId  // 使用从登录返回的真实SessionID
            };

            Console.WriteLine($"[INFO] 发送撤单：委托引用={actionField.OrderRef}");

            int ret = _ldpApi!.RequestOrderAction(ref actionField);
            if (ret != 0)
            {
                Console.WriteLine($"[ERROR] 发送撤单请求失败，错误码: {ret}");
                return false;
            }

            // 等待撤单响应
            await Task.Delay(2000); // 等待2秒以接收回调

            // As with the insert, the cancel outcome shows only in the OnRspOrderAction or
            // OnErrRtnOrderAction output.
            Console.WriteLine("[SUCCESS] 委托撤单测试完成");
            return true;
        }

        /// <summary>
        /// 测试持仓查询
        /// </summary>
        private static async Task<bool> TestQueryHold()
        {
            Console.WriteLine("\n=== 测试持仓查询 ===");

            if (!_loggedIn)
            {
                Console.WriteLine("[ERROR] 未登录");
                return false;
            }

            var holdField = new HsLdpApiStructures.CHSSecuReqQryHoldField
            {
                ExchangeID = "", // 空值查询所有交易所
                StockCode = ""    // 空值查询所有证券
            };

            Console.WriteLine("[INFO] 查询持仓信息...");

            // Holdings can come back as several OnRspQryHold calls, with bIsLast set on the final
            // one. The 3-second delay lets them print before the fund query starts.
            int ret = _ldpApi!.RequestQueryHold(ref holdField);
            if (ret != 0)
            {
                Console.WriteLine($"[ERROR] 发送持仓查询请求失败，错误码: {ret}");
                return false;
            }

            // 等待持仓查询响应
            await Task.Delay(3000); // 等待3秒以接收回调

            Console.WriteLine("[SUCCESS] 持仓查询测试完成");
            return true;
        }

        /// <summary>
        /// 测试资金账户查询
        /// </summary>
        private static async Task<bool> TestQueryFund()
        {
            Console.WriteLine("\n=== 测试资金账户查询 ===");

            if (!_loggedIn)
            {
                Console.WriteLine("[ERROR] 未登录");
                return false;
            }

            var fundField = new HsLdpApiStructures.CHSSecuReqQryFundField
            {
                CurrencyID = HsLdpApiStructures.CurrencyId.CNY
            };

            Console.WriteLine("[INFO] 查询资金账户信息...");

            // Fund results print from OnRspQryFund during the delay; nothing here reads them.
            int ret = _ldpApi!.RequestQueryFund(ref fundField);
            if (ret != 0)
            {
                Console.WriteLine($"[ERROR] 发送资金账户查询请求失败，错误码: {ret}");
                return false;
            }

            // 等待资金查询响应
            await Task.Delay(3000); // 等待3秒以接收回调

            Console.WriteLine("[SUCCESS] 资金账户查询测试完成");
            return true;
        }

        /// <summary>
        /// 测试NSQ行情API
        /// </summary>
        private static void TestNsqMarketDataApi()
        {
            try
            {
                Console.WriteLine("📈 开始测试行情API (NSQ)...");

                // Both the log folder and the config file are relative paths, resolved against the
                // working directory.
                _nsqApi = new HsNsqApi("./log/", "./config/sdk_config.ini");
                _nsqSpi = new HsNsqSpiImpl(_nsqApi);
                _nsqApi.SetSpi(_nsqSpi);
                _nsqApi.Initialize(null);
                _nsqApi.JoinApi();

                Console.WriteLine("✅ NSQ行情API测试完成");
            }
            catch (Exception ex)
            {
                // The exception is caught here so Main continues to the trading tests. _nsqApi may
                // still hold a partly set-up instance, which CleanupResources disposes.
                Console.WriteLine("❌ NSQ API测试失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 清理资源
        /// </summary>
        private static void CleanupResources()
        {
            try
            {
                // Null-conditional calls let cleanup run after a failure at any stage. One try
                // covers all three calls, so an exception from an earlier Dispose skips the later
                // ones and is only printed.
                _nsqApi?.Dispose();
                _ldpSpi?.Dispose();
                _ldpApi?.Dispose();

                Console.WriteLine("🧹 资源清理完成");
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠\uFE0F 资源清理时出错: " + ex.Message);
            }
        }
    }
}
