using System.Runtime.CompilerServices;

// 测试项目可访问 internal 的 Settings / Resources
[assembly: InternalsVisibleTo("WCClient.Tests")]
