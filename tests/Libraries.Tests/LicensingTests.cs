using Xunit;
public class SmokeTests { [Fact] public void Runs() { Assert.True(System.Type.GetType("Mono.Runtime") != null); } }
