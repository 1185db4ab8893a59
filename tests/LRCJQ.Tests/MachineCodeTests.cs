/*
 * Checks that GetMachineCode returns 32 lowercase hexadecimal characters.
 */
using LRCJQ;
using Xunit;

public class MachineCodeTests
{
    [Fact]
    public void GetMachineCode_IsAnMd5OnLinux()
    {
        Assert.Matches("^[0-9a-f]{32}$", MachineCode.GetMachineCode());
    }
}
