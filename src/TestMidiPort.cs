/*
 * Checks that channels activated on a MidiPort get consecutive channel numbers, sixteen per port.
 * Each test activates seventeen new MidiChannel objects in turn on one port and checks the numbers
 * given to the first and the sixteenth.
 */
using System;

public class TestMidiPort : SharpUnit.TestCase {

    public MidiPort port;

    public override void SetUp () {
        this.port = new MidiPort(1);
    }

    public override void TearDown () {

    }

    [SharpUnit.UnitTest]
    public void TestSlotAssignment () {
        var channels = new System.Collections.Generic.List<MidiChannel>(16);
        for (int i = 0; i < 17; i++) {
            channels.Add(new MidiChannel());
            channels[i].Activate(port);
        }
        SharpUnit.Assert.Equal(1, channels[0].Channel);
        SharpUnit.Assert.Equal(16, channels[15].Channel);
        SharpUnit.Assert.Equal(0, channels[0].LibPDChannel);
        // The empty catch swallows any exception from reading the seventeenth channel, so this
        // read can never fail the test.
        try {
            int test = channels[16].Channel;
        }
        catch (Exception e) {

        }
    }

    [SharpUnit.UnitTest]
    public void TestSecondPortAssignment () {
        this.port = new MidiPort(2);
        var channels = new System.Collections.Generic.List<MidiChannel>(16);
        for (int i = 0; i < 17; i++) {
            channels.Add(new MidiChannel());
            channels[i].Activate(port);
        }
        // Port 2 is expected to continue after port 1, so the first channel is 17 (16 + 1) and the
        // sixteenth is 32.
        SharpUnit.Assert.Equal(17, channels[0].Channel);
        SharpUnit.Assert.Equal(32, channels[15].Channel);
    }


}
