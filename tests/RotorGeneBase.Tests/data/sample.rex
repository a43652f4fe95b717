<?xml version="1.0" encoding="utf-8"?>
<Experiment>
  <Rotor>2</Rotor>
  <Operator>lab</Operator>
  <Samples>
    <IDFormat>1</IDFormat>
    <Page>
      <Sample><ID>1</ID><Name>Patient-01</Name><Type>2</Type><Selected>False</Selected><TubePosition>1</TubePosition><Comment>not in this run</Comment></Sample>
      <Sample><ID>2</ID><Name>2</Name><Type>0</Type><Selected>False</Selected><TubePosition>2</TubePosition></Sample>
      <Sample><ID>3</ID><Name>NTC</Name><Type>6</Type><Selected>True</Selected><TubePosition>3</TubePosition></Sample>
      <Sample><ID>4</ID><Name>Patient-02</Name><Type>2</Type><Selected>True</Selected><TubePosition>4</TubePosition></Sample>
    </Page>
  </Samples>
  <Profile>
    <Cycle><RepeatCount>12</RepeatCount><NormalCyclePoint><Temperature>60</Temperature><AcquireTo><ChannelTypeRef>[Green]</ChannelTypeRef></AcquireTo></NormalCyclePoint></Cycle>
  </Profile>
  <RawChannels>
    <RawChannel><Name>Cycling A.Green</Name><StartX>1</StartX><StepX>1</StepX>
      <Reading>1.00 1.01 1.02 1.05 1.20 1.80 3.10 5.40 7.90 9.60 10.30 10.60</Reading>
      <Reading>1.00 1.00 1.01 1.00 1.01 1.00 1.01 1.00 1.01 1.00 1.01 1.00</Reading>
      <Reading>2.00 2.01 2.02 2.03 2.05 2.10 2.40 3.20 5.00 8.00 10.50 11.40</Reading>
      <UserChannel>False</UserChannel><Hidden>False</Hidden><ChannelTypeRef>[Green]</ChannelTypeRef></RawChannel>
  </RawChannels>
  <Analyses>
    <Quantitate><ID>1</ID><RawChannelRef>Cycling A.Green</RawChannelRef><Page>1</Page><Threshold>0.1</Threshold><InvertSignal>False</InvertSignal>
      <NormalisationSettings><NormaliseEnabled>True</NormaliseEnabled><NormaliseIgnoreFirst>0</NormaliseIgnoreFirst><NormaliseDynamicTube>True</NormaliseDynamicTube></NormalisationSettings>
      <Report>Quant</Report></Quantitate>
  </Analyses>
</Experiment>
